/*
 * Holds one stored control variable value in several forms at once: an integer, a double, a
 * string, a byte list and two flags, plus a persistency GUID and a set of parameter file
 * dependencies. Each setter compares with the current value, skips a match, and otherwise writes
 * its field through the delegate handed to SetProperty. The public IntegerValue and DoubleValue
 * setters keep the two numbers in step. The FromPersistency methods write one field each, so
 * ModelReader restores both numbers exactly as stored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Vector.OBVETEC.Models.Parameter.ModelCommon;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
{
    /// <summary>
    /// A container holding all values that are representing a complete description of a <see cref="Variant"/>s state for a dedicated getter/setter variable.
    /// </summary>
    [DataContract(Name = "ControlVariableValue")]
    public class ControlVariableValue : DataModelObject, IControlVariableValue
    {
        [DataMember(Name = "PersistencyGuid")]
        private string mPersistencyGuid = string.Empty;

        [DataMember(Name = "IntegerValue")]
        private int mIntegerValue;

        [DataMember(Name = "DoubleValue")]
        private double mDoubleValue = double.NaN;

        [DataMember(Name = "StringValue")]
        private string mStringValue = string.Empty;

        [DataMember(Name = "IsHexValue")]
        private bool mIsHexValue;

        [DataMember(Name = "IsRawValue")]
        private bool mIsRawValue;

        /// <summary>
        /// Null until assigned; ModelReader assigns an empty list whenever the element has a
        /// DataValue child.
        /// </summary>
        [DataMember(Name = "DataValue")]
        private IList<byte> mDataValue;

        [DataMember(Name = "ParameterFileDependencies")]
        [Child]
        private ParameterFileDependencySet mParameterFileDependencies = null;

        /// <summary>
        /// Persistency-Guid for PastePropertyValue/NTD persistency
        /// </summary>
        public string PersistencyGuid
        {
            get
            {
                // Reading can change state: a null or empty GUID is replaced by a new one written
                // straight to the field, bypassing SetProperty, and kept until set again; setting
                // it empty makes the next read generate another.
                if (string.IsNullOrEmpty(mPersistencyGuid))
                {
                    mPersistencyGuid = Guid.NewGuid().ToString();
                }
                return mPersistencyGuid;
            }

            set
            {
                if (mPersistencyGuid == value)
                {
                    return;
                }

                SetProperty(mPersistencyGuid, value, delegate(string val) { mPersistencyGuid = val; });
            }
        }

        public int IntegerValue
        {
            get { return mIntegerValue; }

            set
            {
                if (mIntegerValue == value)
                {
                    return;
                }

                SetProperty(mIntegerValue, value, delegate(int val)
                {
                    mIntegerValue = val;
                    // Keeps the double in step: IntegerValue 7 makes DoubleValue 7.0.
                    mDoubleValue = Convert.ToDouble(val);
                });
            }
        }

        /// <summary>
        /// Writes only the integer, so a file holding IntegerValue 3 and DoubleValue 2.75 restores
        /// both numbers instead of one overwriting the other.
        /// </summary>
        public void SetIntegerValueFromPersistency(int value)
        {
            if (mIntegerValue == value)
            {
                return;
            }

            SetProperty(mIntegerValue, value, delegate(int val) { mIntegerValue = val; });
        }

        public double DoubleValue
        {
            get { return mDoubleValue; }

            set
            {
                // double.Epsilon is the smallest positive double, so this skips only exact
                // matches; any comparison with NaN is false, so assigning while the field is NaN,
                // or assigning NaN, still reaches SetProperty.
                if (Math.Abs(mDoubleValue - value) < double.Epsilon)
                {
                    return;
                }

                SetProperty(mDoubleValue, value, val =>
                {
                    mDoubleValue = val;
                    // Convert.ToInt32 rounds to nearest, halves to even: 2.5 gives 2 and 3.5 gives
                    // 4; values outside the int range throw OverflowException. NaN, an unset
                    // double, leaves IntegerValue as it is.
                    if (!double.IsNaN(val))
                    {
                        mIntegerValue = Convert.ToInt32(val);
                    }
                });
            }
        }

        /// <summary>
        /// Writes only the double, so IntegerValue is not rounded from it and no OverflowException
        /// can arise here.
        /// </summary>
        public void SetDoubleValueFromPersistency(double value)
        {
            if (Math.Abs(mDoubleValue - value) < double.Epsilon)
            {
                return;
            }

            SetProperty(mDoubleValue, value, val => mDoubleValue = val);
        }

        public string StringValue
        {
            get { return mStringValue; }

            set
            {
                if (mStringValue == value)
                {
                    return;
                }

                SetProperty(mStringValue, value, delegate(string val) { mStringValue = val; });
            }
        }

        public bool IsHexValue
        {
            get { return mIsHexValue; }

            set
            {
                if (mIsHexValue == value)
                {
                    return;
                }

                SetProperty(mIsHexValue, value, delegate(bool val) { mIsHexValue = val; });
            }
        }

        public bool IsRawValue
        {
            get { return mIsRawValue; }

            set
            {
                if (mIsRawValue == value)
                {
                    return;
                }

                SetProperty(mIsRawValue, value, delegate(bool val) { mIsRawValue = val; });
            }
        }

        public IList<byte> DataValue
        {
            get { return mDataValue; }

            set
            {
                // Compares list references: another list with equal bytes still goes through
                // SetProperty, and Add on the returned list changes it without this setter.
                if (mDataValue == value)
                {
                    return;
                }

                SetProperty(mDataValue, value, delegate(IList<byte> val) { mDataValue = val; });
            }
        }

        public ControlVariableRef ControlVariableRef
        {
            // Null when the logical parent is not a ControlVariableRef.
            get { return LogicalParent as ControlVariableRef; }
        }

        public ParameterFileDependencySet ParameterFileDependencies
        {
            // The field is passed by ref with a factory that builds the set with this value as
            // holder.
            get { return CreateOrGetObjectSet(ref mParameterFileDependencies, () => new ParameterFileDependencySet(this)); }
        }
    }
}
