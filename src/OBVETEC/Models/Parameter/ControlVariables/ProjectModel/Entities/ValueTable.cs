/*
 * A table of entries that pair an integer Value with a Text for a control variable, plus a flag
 * saying whether values are restricted to the table. CreateOrGetObjectSet supplies the entries
 * set, built with this table as holder.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Linq;
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "ValueTable")]
    public class ValueTable : DataModelObject
    {
        [DataMember(Name = "ValueTableEntries"), Child]
        private ValueTableEntrySet mValueTableEntries;
        [DataMember(Name = "RestrictValuesToValueTable")]
        private bool mRestrictValuesToValueTable;

        public ValueTableEntrySet Entries
        {
            get
            {
                return CreateOrGetObjectSet(
                    ref mValueTableEntries,
                    () => new ValueTableEntrySet(this));
            }
        }

        public bool RestrictValuesToValueTable
        {
            get
            {
                return mRestrictValuesToValueTable;
            }
            set
            {
                SetProperty(
                    mRestrictValuesToValueTable,
                    value,
                    val =>
                        {
                            mRestrictValuesToValueTable = val;
                        });
            }
        }

        public ValueTableEntry GetEntryByIntegerValue(int value)
        {
            // Linear search that returns the first entry with this value, or null when none
            // matches; a later entry with the same value is never returned.
            return Entries.FirstOrDefault(e => e.Value == value);
        }

        public ValueTableEntry GetEntryByDescription(string description)
        {
            // Text is matched with ordinal, case-sensitive equality, returning the first match or
            // null.
            return Entries.FirstOrDefault(e => e.Text == description);
        }
    }
}
