/*
 * Names a place in the model for validation results, as a name plus an EnumPositionType; the copy
 * constructor duplicates both values.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Validation
{
    public class ModelPosition
    {
        public ModelPosition()
        {
        }

        public ModelPosition(ModelPosition modelPosition)
        {
            Name = modelPosition.Name;
            Type = modelPosition.Type;
        }

        public string Name { get; set; }
        public EnumPositionType Type { get; set; }
    }
}
