/*
 * One value a control variable can take, stored in separate integer, double, string and byte-list
 * fields. The owning ControlVariable's ValueType, reached through LogicalParent, picks which field
 * Equals and Assign use. Values link to each other both ways through ImplyingValues and
 * DependentOnValues, and AddImplyingValue and RemoveImplyingValue keep the two sides in step. Each
 * value also owns a set of parameter file dependencies. PersistencyGuid gives each value a stable
 * id that other objects store to find it again.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using Vector.OBVETEC.Models.Parameter.ModelCommon;
    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "ControlVariableValue")]
    public class ControlVariableValue : DataModelObject, IControlVariableValue
    {
        [DataMember(Name = "PersistencyGuid")]
        private string mPersistencyGuid = string.Empty;
        [DataMember(Name = "IntegerValue")]
        private int mIntegerValue;
        /// <summary>
        /// Starts as NaN, not 0; Equals never treats two NaN values as equal.
        /// </summary>
        [DataMember(Name = "DoubleValue")]
        private double mDoubleValue = double.NaN;
        [DataMember(Name = "StringValue")]
        private string mStringValue = string.Empty;
        [DataMember(Name = "DataValue")]
        private IList<byte> mDataValue;

        [DataMember(Name = "DependentOnValues"), Link(Type = (int)EnumLinkType.ControlVariableValue2DependentValues)]
        private ControlVariableValueSet mDependentOnValues;
        [DataMember(Name = "ImplyingValues"), Link(Type = (int)EnumLinkType.ControlVariableValue2ImplyingValues)]
        private ControlVariableValueSet mImplyingValues;

        [DataMember(Name = "ParameterFileDependencies"), Child]
        private ParameterFileDependencySet mParameterFileDependencies;

        [DataMember(Name = "IsHexValue")]
        private bool mIsHexValue;

        [DataMember(Name="IsRawValue")]
        private bool mIsRawValue;
        
        public string PersistencyGuid
        {
            get
            {
                // Getter with a side effect: an empty or null id is replaced by a new GUID on
                // first read and kept, so every later read, and every reference stored from it,
                // sees the same string.
                if (string.IsNullOrEmpty(mPersistencyGuid))
                {
                    mPersistencyGuid = Guid.NewGuid().ToString();
                }
                return mPersistencyGuid;
            }
            set
            {
                SetProperty(
                    mPersistencyGuid,
                    value,
                    val =>
                    {
                        mPersistencyGuid = val;
                    });
            }
        }
        
        public int IntegerValue
        {
            get
            {
                return mIntegerValue;
            }
            set
            {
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

        public IList<byte> DataValue
        {
            get
            {
                return mDataValue;
            }
            set
            {
                SetProperty(
                    mDataValue,
                    value,
                    val =>
                        {
                            mDataValue = val;
                        });
            }
        }
        
        public ControlVariableValueSet DependentOnValues
        {
            get
            {
                return CreateOrGetObjectSet(
                    ref mDependentOnValues,
                    () => new ControlVariableValueSet(this));
            }
        }
        
        public ControlVariableValueSet ImplyingValues
        {
            get
            {
                return CreateOrGetObjectSet(
                    ref mImplyingValues,
                    () => new ControlVariableValueSet(this));
            }
        }
        
        public ControlVariable ControlVariable
        {
            get
            {
                // Null when the logical parent is not a ControlVariable; Equals and Assign
                // dereference it and so throw for such a value.
                return LogicalParent as ControlVariable;
            }
        }

        public ParameterFileDependencySet ParameterFileDependencies
        {
            get
            {
                return CreateOrGetObjectSet(
                    ref mParameterFileDependencies,
                    () => new ParameterFileDependencySet(this));
            }
        }
                
        public void AddImplyingValue(ControlVariableValue implyingValue)
        {
            // Both directions are written: this value lists the other as implied, and the other
            // lists this one as a dependency; updating one side alone would leave the two sets
            // disagreeing.
            ImplyingValues.AddLink(implyingValue);
            implyingValue.DependentOnValues.AddLink(this);
        }

        public void RemoveImplyingValue(ControlVariableValue implyingValue)
        {
            // Mirrors AddImplyingValue and removes the link from both sides.
            ImplyingValues.RemoveLink(implyingValue);
            implyingValue.DependentOnValues.RemoveLink(this);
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

        public bool Equals(IControlVariableValue other)
        {
            // Flags are compared before the payload, so the same number with a different hex or
            // raw flag is unequal.
            if (this.IsHexValue != other.IsHexValue)
            {
                return false;
            }
            if (this.IsRawValue != other.IsRawValue)
            {
                return false;
            }
            // The type comes from this value's ControlVariable only; other is read the same way
            // whatever its own owner says, and fields the type does not select are ignored.
            switch (ControlVariable.ValueType)
            {
                case EnumControlVariableValueType.Integer:
                    return other.IntegerValue == this.IntegerValue;
                case EnumControlVariableValueType.Double:
                    // double.Epsilon is the smallest positive double, so this amounts to exact
                    // equality: 0.5 against 0.5 gives a difference of 0 and true, while two NaN
                    // values give NaN, which is not less than anything, so false.
                    return Math.Abs(other.DoubleValue - this.DoubleValue) < double.Epsilon;
                case EnumControlVariableValueType.String:
                    return other.StringValue == this.StringValue;
                case EnumControlVariableValueType.Data:
                    // Equal if both lists are the same reference, including both null, or if both
                    // are non-null with the same bytes in the same order; exactly one null gives
                    // false.
                    return other.DataValue == this.DataValue
                        || (other.DataValue != null && this.DataValue != null && other.DataValue.SequenceEqual(this.DataValue));
                default:
                    // Any other value type never compares equal.
                    return false;
            }
        }

        public void Assign(IControlVariableValue other)
        {
            // Copies only the field the owner's ValueType selects, and the other payload fields
            // keep their old contents; for a type outside these four cases only the flags below
            // are copied.
            switch (ControlVariable.ValueType)
            {
                case EnumControlVariableValueType.Integer:
                    IntegerValue = other.IntegerValue;
                    break;
                case EnumControlVariableValueType.Double:
                    DoubleValue = other.DoubleValue;
                    break;
                case EnumControlVariableValueType.String:
                    StringValue = other.StringValue;
                    break;
                case EnumControlVariableValueType.Data:
                    // The byte list is copied so that later edits to the source do not change this
                    // value; a null source list stays null.
                    DataValue = other.DataValue != null ? new List<byte>(other.DataValue) : null;
                    break;
            }
            // The flags are copied for every type, after the payload.
            this.IsHexValue = other.IsHexValue;
            this.IsRawValue = other.IsRawValue;
        }
    }
}
