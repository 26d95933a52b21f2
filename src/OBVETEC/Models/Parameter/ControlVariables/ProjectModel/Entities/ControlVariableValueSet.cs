/*
 * Project-model collection of ControlVariableValue objects with one lookup: it scans
 * PrimaryObjectContainer and returns the first member whose Equals accepts the given
 * IControlVariableValue, or null when none matches or the set is empty.
 */
using System.Linq;
using System.Runtime.Serialization;
using Vector.OBVETEC.Models.Parameter.ModelCommon;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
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
            return PrimaryObjectContainer.FirstOrDefault(obj => obj.Equals(controlVariableValue));
        }
    }
}
