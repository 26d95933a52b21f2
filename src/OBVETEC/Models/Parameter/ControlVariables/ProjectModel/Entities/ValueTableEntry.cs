/*
 * Defines one value table entry, pairing an integer value with a text and a hex flag that are
 * serialized through data contracts, plus a set type that holds such entries.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Globalization;
    using System.Runtime.Serialization;


    using Vector.Reusable.ModelFramework;

    [DataContract(Name="ValueTableEntry")]
    public class ValueTableEntry : DataModelObject
    {
        /// <summary>
        /// Serialized under the contract name IntValue, not Value.
        /// </summary>
        [DataMember(Name="IntValue")]
        private int mValue;

        [DataMember(Name="StrValue")]
        private string mText = string.Empty;

        [DataMember(Name="IsHexValue")]
        private bool mIsHexValue;

        public int Value
        {
            get { return mValue; }
            set { SetProperty(mValue, value, val => mValue = val); }
        }

        public string Text
        {
            get { return mText; }
            set { SetProperty(mText, value, val => mText = val); }
        }

        [DumpIdentifier]
        public string DumpIdentifier
        {
            // Formats the value in decimal with the invariant culture whatever IsHexValue says, so
            // Value 42 and Text "On" give "42 - On" on any locale.
            get { return mValue.ToString(CultureInfo.InvariantCulture) + " - " + mText; }
        }

        public bool IsHexValue
        {
            get { return mIsHexValue; }
            set { SetProperty(mIsHexValue, value, val => mIsHexValue = val); }
        }
    }

    [DataContract(Name="ValueTableEntrySet")]
    public class ValueTableEntrySet : ModelObjectSetWithFactory<ValueTableEntry>
    {
        /// <summary>
        /// Internal, so only code in this assembly can create the set; the holder object is passed
        /// on to the base set.
        /// </summary>
        internal ValueTableEntrySet(ModelObject holderModelObject) : base(holderModelObject)
        {
        }
    }
}
