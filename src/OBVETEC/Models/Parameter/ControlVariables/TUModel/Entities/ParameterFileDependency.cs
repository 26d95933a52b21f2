/*
 * Serializable model object holding the key of one parameter file; ModelReader creates one per
 * ParameterFileDependency element under a ControlVariableValue. The key starts empty, and the
 * setter skips an unchanged key and otherwise writes the field through the delegate given to
 * SetProperty.
 */
using System.Runtime.Serialization;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
{
    /// <summary>
    /// Parameter file which must be loaded to restore the control variable value.
    /// </summary>
    [DataContract(Name = "ParameterFileDependency")]
    public class ParameterFileDependency : DataModelObject
    {
        [DataMember(Name = "ParameterFileKey")]
        [DumpIdentifier]
        private string mParameterFileKey = string.Empty;

        public string ParameterFileKey
        {
            get { return mParameterFileKey; }

            set
            {
                if (mParameterFileKey == value)
                {
                    return;
                }
                SetProperty(mParameterFileKey, value, delegate(string val) { mParameterFileKey = val; });
            }
        }
    }
}
