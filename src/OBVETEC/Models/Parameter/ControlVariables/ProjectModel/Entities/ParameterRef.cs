/*
 * Names a parameter by its fully qualified name, together with a Modifiable flag;
 * ProjectControlVariables keeps these in its ModifiableParameters set.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "ParameterRef")]
    public class ParameterRef : DataModelObject
    {
        [DataMember(Name = "FullyQualifiedName"), DumpIdentifier]
        private string mFullyQualifiedName = string.Empty;
        [DataMember(Name = "Modifiable")]
        private bool mModifiable;

        public string FullyQualifiedName
        {
            get
            {
                return mFullyQualifiedName;
            }
            set
            {
                // Returns before SetProperty when the value is unchanged, so assigning the current
                // name does nothing; the comparison is ordinal and case-sensitive, so changing
                // "Mode" to "mode" still goes through.
                if (mFullyQualifiedName == value)
                {
                    return;
                }
                SetProperty(
                    mFullyQualifiedName,
                    value,
                    val =>
                        {
                            mFullyQualifiedName = val;
                        });
            }
        }

        public bool Modifiable
        {
            get
            {
                return mModifiable;
            }
            set
            {
                // The same early return as FullyQualifiedName, for an unchanged flag.
                if (mModifiable == value)
                {
                    return;
                }
                SetProperty(
                    mModifiable,
                    value,
                    val => { mModifiable = val; });
            }
        }
    }
}
