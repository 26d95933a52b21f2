/*
 * Part of a TUModel holding two child sets: the control variable refs and the modifiable parameter
 * refs. Both getters pass their field by ref to CreateOrGetObjectSet with a factory building the
 * set with this object as holder; ModelReader and ModelObjectFactory fill them.
 */
using System.Runtime.Serialization;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
{
    [DataContract(Name = "TUControlVariableValues")]
    public class TUControlVariableValues : DataModelObject
    {
        [Child]
        [DataMember(Name = "ControlVariableRefs")]
        private ControlVariableRefSet mControlVariableRefs;

        [Child]
        [DataMember(Name = "ModifiableParameters")]
        private ParameterRefSet mModifiableParameters;

        public ControlVariableRefSet ControlVariableRefs
        {
            get { return CreateOrGetObjectSet(ref mControlVariableRefs, () => new ControlVariableRefSet(this)); }
        }

        public ParameterRefSet ModifiableParameters
        {
            get { return CreateOrGetObjectSet(ref mModifiableParameters, () => new ParameterRefSet(this)); }
        }
    }
}
