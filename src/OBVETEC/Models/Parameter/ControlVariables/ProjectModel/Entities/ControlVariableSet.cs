/*
 * Holds a project's control variables and finds one by fully qualified name. The result is the
 * first entry whose FullyQualifiedName matches with ordinal, case-sensitive equality, or null when
 * none does.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Linq;
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "ControlVariableSet")]
    public class ControlVariableSet : ModelObjectSetWithFactory<ControlVariable>
    {
        internal ControlVariableSet(ModelObject holderModelObject)
            : base(holderModelObject)
        {
        }

        public ControlVariable GetControlVariableByFullyQualifiedName(string fullyQualifiedName)
        {
            return PrimaryObjectContainer.FirstOrDefault(e => e.FullyQualifiedName == fullyQualifiedName);
        }
    }
}
