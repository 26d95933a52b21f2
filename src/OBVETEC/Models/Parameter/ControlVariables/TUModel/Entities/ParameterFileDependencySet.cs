/*
 * Collection of ParameterFileDependency objects; the internal constructor takes the owning model
 * object, which ControlVariableValue supplies as itself.
 */
using Vector.Reusable.ModelFramework;
using System.Runtime.Serialization;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
{
    [DataContract(Name = "ParameterFileDependencySet")]
    public class ParameterFileDependencySet : ModelObjectSetWithFactory<ParameterFileDependency>
    {
        internal ParameterFileDependencySet(ModelObject holderModelObject)
            : base(holderModelObject)
        {

        }
    }
}
