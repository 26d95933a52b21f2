using System;
using System.Globalization;
using Vector.OBVETEC.Models.Parameter.Reusables;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    /// <summary>
    /// represents the Selector-entity in ipk-file
    /// </summary>
    public class Selector : DataModelObject
    {
        [DumpIdentifier]
        private int mIntegerValue;
        
        /// <summary>
        /// gets or sets the IntegerValue as int, if the selector is of ValueType integer.
        /// when you set the IntegerValue, the OriginalStringValue will be set as well.
        /// </summary>
        public int IntegerValue
        {
            get
            {
                return mIntegerValue;
            }
            set
            {
                if (mIntegerValue == value)
                {
                    return;
                }

                // Grouping both SetProperty calls lets a single undo step restore the integer and
                // its string form together.
                using (new GroupSetPropertyActions(this))
                {
                    int oldIntegerValue = mIntegerValue;
                    int newIntegerValue = value;
                    this.SetProperty(oldIntegerValue, newIntegerValue, val => mIntegerValue = val);
                
                    // the integer value also sets the OriginalStringValue

                    string oldOriginalStringValue = mOriginalStringValue;
                    // The string form is written with the invariant culture, so 1234 always
                    // becomes "1234" with no group separators, whatever the UI culture.
                    string newOriginalStringValue = mIntegerValue.ToString(CultureInfo.InvariantCulture);
                    this.SetProperty(oldOriginalStringValue, newOriginalStringValue, val => mOriginalStringValue = val);
                }
            }
        }

        [DumpIdentifier]
        private string mStringValue = string.Empty;

        /// <summary>
        /// gets or sets the StringValue as string, if the selector is of ValueType string.
        /// when you set the StringValue, the OriginalStringValue will be set as well.
        /// </summary>
        public string StringValue
        {
            get
            {
                return mStringValue;
            }
            set
            {
                if (mStringValue == value)
                {
                    return;
                }
                
                // The lambda sets both fields, so undoing this step restores StringValue and
                // OriginalStringValue together.
                this.SetProperty(mStringValue, value, val =>
                    {
                        mStringValue = val;
                        mOriginalStringValue = mStringValue;
                    });
            }
        }

        private string mOriginalStringValue = string.Empty;

        /// <summary>
        /// takes the input string, detects the value range and converts it from there into integer and string value.
        /// 
        /// if you set the OriginalStringValue, the StringValue will be set as well.
        /// if you get the OriginalStringValue, a string representing the selector is returned.
        /// </summary>
        public string OriginalStringValue
        {
            get
            {
                return mOriginalStringValue;
            }
            set
            {
                if (mOriginalStringValue == value)
                {
                    return;
                }
                
                // The old value recorded for undo is the text this value replaces.
                this.SetProperty(mOriginalStringValue, value, SetValue);
            }
        }

        /// <summary>
        /// Apply order matters: the raw text is stored first, then StringValue and IntegerValue are
        /// derived from it, and hex normalization comes last so it can overwrite the stored text.
        /// </summary>
        private void SetValue(string originalStringValue)
        {
            mOriginalStringValue = originalStringValue;
            
            // the original string also sets the StringValue
            StringValue = originalStringValue;

            int tmpInt;
            if (StandardValueParsers.Int32.ParseValue(originalStringValue, out tmpInt))
            {
                // the value could be converted, the IntegerValue is set as well
                IntegerValue = tmpInt;
            }
            else
            {
                // This is reached only when the decimal parse fails; text that fits neither form
                // changes only the string values and leaves IntegerValue as it was.
                if (ParameterModelStringUtil.IsHexValue(originalStringValue, out tmpInt))
                {
                    IntegerValue = tmpInt;
                    // The normalizer's callback writes the field directly, so the normalized text
                    // is not recorded as a separate undo step.
                    ParameterModelStringUtil.NormalizeHexValue_Int32(originalStringValue, s => mOriginalStringValue = s);
                }
            }
        }

        /// <summary>
        /// gets the display string for UI representation.
        /// use OriginalStringValue to set the value.
        /// </summary>
        public string ValueAsString
        {
            get { return mOriginalStringValue; }
        }

        /// <summary>
        /// gets the ParameterDB-Object of the parent section
        /// </summary>
        public ParameterDB ParameterDB
        {
            // This throws NullReferenceException when the logical parent is not a
            // ParameterFileSection, because ParentSection is then null.
            get { return ParentSection.ParameterDB; }
        }

        /// <summary>
        /// gets the parentSection-Object of type ParameterFileSection
        /// </summary>
        public ParameterFileSection ParentSection
        {
            get
            {
                return LogicalParent as ParameterFileSection;
            }
        }

        /// <summary>
        /// Copy all Attribute-Values of the Selector object to another Object of the same type
        /// </summary>
        /// <param name="modelObject"></param>
        public override void CopyTo(ModelObject modelObject)
        {
            // A target of a different type is ignored without any error.
            Selector obj = modelObject as Selector;
            if (obj == null)
            {
                return;
            }
            
            // The fields are written directly, so the copy raises no change notifications and
            // records no undo actions.
            obj.mOriginalStringValue = mOriginalStringValue;
            obj.mIntegerValue = mIntegerValue;
            obj.mStringValue = mStringValue;
        }
    }
}
