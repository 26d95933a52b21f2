/*
 * Serializable model object naming one parameter by fully qualified name, with a Modifiable flag;
 * ModelReader creates one for each Parameter element of the refs section. The name starts empty
 * and the flag false. Both setters skip an unchanged value and otherwise write the field through
 * the delegate given to SetProperty.
 */
using System.Runtime.Serialization;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
{
    [DataContract(Name = "ParameterRef")]
    public class ParameterRef : DataModelObject
    {
        [DataMember(Name = "FullyQualifiedName")]
        [DumpIdentifier]
        private string mFullyQualifiedName = string.Empty;
        
        [DataMember(Name = "Modifiable")]
        private bool mModifiable;

        public string FullyQualifiedName
        {
            get { return mFullyQualifiedName; }

            set
            {
                if (mFullyQualifiedName == value)
                {
                    return;
                }

                SetProperty(mFullyQualifiedName, value, delegate(string val) { mFullyQualifiedName = val ; });
            }
        }

        public bool Modifiable
        {
            get { return mModifiable; }

            set
            {
                if (mModifiable == value)
                {
                    return;
                }

                SetProperty(mModifiable, value, delegate(bool val) { mModifiable = val; });
            }
        }
    }
}
