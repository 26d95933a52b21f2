/*
 * Records that a control variable value depends on a parameter file, named only by a key string.
 * ParameterFileKey is the dump identifier and is written through SetProperty.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{    
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "ParameterFileDependency")]
    public class ParameterFileDependency : DataModelObject
    {
        [DataMember(Name = "ParameterFileKey"), DumpIdentifier]
        private string mParameterFileKey = string.Empty;

        public string ParameterFileKey
        {
            get
            {
                return mParameterFileKey;
            }
            set
            {
                SetProperty(
                    mParameterFileKey,
                    value,
                    val =>
                        {
                            mParameterFileKey = val;
                        });
            }
        }        
    }
}
