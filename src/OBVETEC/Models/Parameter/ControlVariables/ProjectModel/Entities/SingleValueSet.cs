/*
 * Collection of SingleValue objects; ControlVariable uses it for PossibleValues and creates it
 * with itself as holder.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "SingleValueSet")]
    public class SingleValueSet : ModelObjectSetWithFactory<SingleValue>
    {
        internal SingleValueSet(ModelObject holderModelObject)
            : base(holderModelObject)
        {
        }
    }
}
