/*
 * Collection of ControlVariableValue objects under a ControlVariableRef; ModelReader and
 * ModelObjectFactory add values to it through CreateAndAdd.
 */
using System.Linq;
using System.Runtime.Serialization;
using Vector.OBVETEC.Models.Parameter.ModelCommon;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
{
    [DataContract(Name = "ControlVariableValueSet")]
    public class ControlVariableValueSet : ModelObjectSetWithFactory<ControlVariableValue>
    {
        internal ControlVariableValueSet(ModelObject holderModelObject)
            : base(holderModelObject)
        {
        }

        public ControlVariableValue GetControlVariableValueByOtherValue(IControlVariableValue controlVariableValue)
        {
            // Returns the first member whose Equals accepts the argument, or null when nothing
            // matches or the set is empty.
            return PrimaryObjectContainer.FirstOrDefault(obj => obj.Equals(controlVariableValue));
        }
    }
}
