/*
 * Collection of ParameterFileDependency objects; ControlVariableValue creates one with itself as
 * holder through the internal constructor.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "ParameterFileDependencySet")]
    public class ParameterFileDependencySet : ModelObjectSetWithFactory<ParameterFileDependency>
    {
        internal ParameterFileDependencySet(ModelObject holderModelObject)
            : base(holderModelObject)
        {
        }
    }
}
