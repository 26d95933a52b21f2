/*
 * Collection of ParameterRef objects, built inside this assembly with its owner, as
 * TUControlVariableValues does for ModifiableParameters.
 */
using Vector.Reusable.ModelFramework;
using System.Runtime.Serialization;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
{
    [DataContract(Name = "ParameterRefSet")]
    public class ParameterRefSet : ModelObjectSetWithFactory<ParameterRef>
    {
        internal ParameterRefSet(ModelObject holderModelObject)
            : base(holderModelObject)
        {

        }
    }
}
