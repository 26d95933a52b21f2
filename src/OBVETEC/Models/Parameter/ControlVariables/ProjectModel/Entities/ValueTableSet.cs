/*
 * Declares the serializable collection of value tables, which only this assembly can create and
 * which is given its holder model object.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "ValueTableSet")]
    public class ValueTableSet : ModelObjectSetWithFactory<ValueTable>
    {
        internal ValueTableSet(ModelObject holderModelObject)
            : base(holderModelObject)
        {
        }
    }
}
