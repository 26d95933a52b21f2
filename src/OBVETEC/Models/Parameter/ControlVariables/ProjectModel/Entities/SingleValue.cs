/*
 * A single typed value that ControlVariable uses for Min, Max and PossibleValues. Like
 * ControlVariableValue, it keeps integer, double and string fields side by side with hex and raw
 * flags, but it has no id, no links and no byte data. Nothing here reads a value type, so the
 * caller decides which field counts.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Runtime.Serialization;

    [DataContract(Name = "SingleValue")]
    public class SingleValue : DataModelObject
    {
        [DataMember(Name = "IntegerValue")]
        private int mIntegerValue;
        /// <summary>
        /// Starts as NaN rather than 0, as in ControlVariableValue; code comparing it must use
        /// double.IsNaN, because NaN is unequal to everything, itself included.
        /// </summary>
        [DataMember(Name = "DoubleValue")]
        private double mDoubleValue = double.NaN;
        [DataMember(Name = "StringValue")]
        private string mStringValue = string.Empty;

        [DataMember(Name = "IsHexValue")]
        private bool mIsHexValue;
        [DataMember(Name = "IsRawValue")]
        private bool mIsRawValue;

        public int IntegerValue
        {
            get
            {
                return mIntegerValue;
            }
            set
            {
                // Every setter writes its field only inside the SetProperty callback, so changes
                // must go through the properties, not the fields.
                SetProperty(
                    mIntegerValue,
                    value,
                    val =>
                    {
                        mIntegerValue = val;
                    });
            }
        }

        public double DoubleValue
        {
            get
            {
                return mDoubleValue;
            }
            set
            {
                SetProperty(
                    mDoubleValue,
                    value,
                    val =>
                    {
                        mDoubleValue = val;
                    });
            }
        }
        
        public string StringValue
        {
            get
            {
                return mStringValue;
            }
            set
            {
                SetProperty(
                    mStringValue,
                    value,
                    val =>
                    {
                        mStringValue = val;
                    });
            }
        }

        public bool IsHexValue
        {
            get
            {
                return mIsHexValue;
            }
            set
            {
                SetProperty(
                    mIsHexValue,
                    value,
                    val =>
                        {
                            mIsHexValue = val;
                        });
            }
        }

        public bool IsRawValue
        {
            get
            {
                return mIsRawValue;
            }
            set
            {
                SetProperty(
                    mIsRawValue,
                    value,
                    val =>
                        {
                            mIsRawValue = val;
                        });
            }
        }
    }
}
