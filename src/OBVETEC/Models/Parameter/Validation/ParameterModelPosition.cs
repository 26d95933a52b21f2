/*
 * Describes a location inside the parameter model as a chain of IndexUniqueKey entries: group,
 * section, parameter, sub-parameter, value dependency and value, plus a PositionType. Each
 * IndexUniqueKey pairs an index in the master container with an optional unique key. The six
 * properties create a default entry on first read, so they never return null and callers can write
 * to them directly. The copy constructor builds new key objects, so a copied position can be
 * edited without changing its source.
 */
using System;
using System.Diagnostics;

namespace Vector.OBVETEC.Models.Parameter.Validation
{
    /// <summary>
    /// Index/key pair for one level of a ParameterModelPosition; an index of -1 and a null key mean
    /// the level is unused.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class IndexUniqueKey
    {
        // Index where it is stored in the master container -1 if not used
        public int IndexInMasterContainer { get; set; }

        // NULL if not available at the container it is stored in
        public int? UniqueKey { get; set; }

        public IndexUniqueKey()
        {
            IndexInMasterContainer = -1;
            UniqueKey = null;
        }

        /// <summary>
        /// Index only; the key stays null until it is assigned.
        /// </summary>
        public IndexUniqueKey(int indexInMasterContainer)
        {
            IndexInMasterContainer = indexInMasterContainer;
            UniqueKey = null;
        }

        public IndexUniqueKey(int indexInMasterContainer, int uniqueKey)
        {
            IndexInMasterContainer = indexInMasterContainer;
            UniqueKey = uniqueKey;
        }

        /// <summary>
        /// copyFrom must not be null; both values are copied into a new, independent instance.
        /// </summary>
        public IndexUniqueKey(IndexUniqueKey copyFrom)
        {
            IndexInMasterContainer = copyFrom.IndexInMasterContainer;
            UniqueKey = copyFrom.UniqueKey;
        }

        public string DebuggerDisplay
        {
            get
            {
                // For example, index 3 with no key shows as "3 | null".
                return IndexInMasterContainer + " | " + (UniqueKey.HasValue ? UniqueKey.Value.ToString() : "null");
            }
        }

        public override int GetHashCode()
        {
            // XORs the index with the key, using 0 for a missing key: index 5 with key 3 gives 5 ^
            // 3 = 6, and an unused entry (-1, null) gives -1.
            return (IndexInMasterContainer ^ (UniqueKey.HasValue ? UniqueKey.Value : 0));
        }
    }

    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ParameterModelPosition
    {
        /// <summary>
        /// Only PositionType is set here; all six keys are created when they are first read.
        /// </summary>
        public ParameterModelPosition()
        {
            PositionType = EnumPositionType.Name;
        }

        public ParameterModelPosition(ParameterModelPosition modelPosition)
        {
            // Reading each level through the source's getter creates any missing entry there
            // first, so the copy constructor of IndexUniqueKey never receives null.
            Group = new IndexUniqueKey(modelPosition.Group);
            Section = new IndexUniqueKey(modelPosition.Section);
            Parameter = new IndexUniqueKey(modelPosition.Parameter);
            ValueDependency = new IndexUniqueKey(modelPosition.ValueDependency);
            Value = new IndexUniqueKey(modelPosition.Value);
            SubParameter = new IndexUniqueKey(modelPosition.SubParameter);
            PositionType = modelPosition.PositionType;
        }

        public IndexUniqueKey Group 
        { 
            get 
            {
                // Assigning null resets the level, so the next read returns a fresh default entry
                // (-1, null).
                return mGroup ?? (mGroup = new IndexUniqueKey()); 
            }
            set
            {
                this.mGroup = value;
            }
        }
        private IndexUniqueKey mGroup = null;

        public IndexUniqueKey Section 
        { 
            get
            {
                return mSection ?? (mSection = new IndexUniqueKey());
            }
            set
            {
                this.mSection = value;
            }
        }
        private IndexUniqueKey mSection = null;

        public IndexUniqueKey Parameter 
        {
            get
            {
                return mParameter ?? (mParameter = new IndexUniqueKey());
            }
            set
            {
                this.mParameter = value;
            }
        }
        private IndexUniqueKey mParameter = null;

        public IndexUniqueKey ValueDependency 
        { 
            get
            {
                return mValueDependency ?? (mValueDependency = new IndexUniqueKey());
            }
            set
            {
                this.mValueDependency = value;
            }
        }
        private IndexUniqueKey mValueDependency = null;

        public IndexUniqueKey Value 
        { 
            get
            {
                return mValue ?? (mValue = new IndexUniqueKey());
            }
            set
            {
                this.mValue = value;
            }
        }
        private IndexUniqueKey mValue = null;

        public IndexUniqueKey SubParameter 
        { 
            get
            {
                return mSubParameter ?? (mSubParameter = new IndexUniqueKey());
            }
            set
            {
                this.mSubParameter = value;
            }
        }
        private IndexUniqueKey mSubParameter = null;

        public EnumPositionType PositionType { get; set; }

        /// <summary>
        /// Drops the keys but keeps every index; reading the properties creates any missing level
        /// first.
        /// </summary>
        public void ClearUniqueKeys()
        {
            Group.UniqueKey = null;
            Section.UniqueKey = null;
            Parameter.UniqueKey = null; 
            ValueDependency.UniqueKey = null; 
            Value.UniqueKey = null; 
            SubParameter.UniqueKey = null;
        }

        public bool HasKeys
        {
            get
            {
                // True if at least one of the six levels carries a key; indices are ignored.
                return (Group.UniqueKey.HasValue ||
                Section.UniqueKey.HasValue ||
                Parameter.UniqueKey.HasValue ||
                ValueDependency.UniqueKey.HasValue ||
                Value.UniqueKey.HasValue ||
                SubParameter.UniqueKey.HasValue);
            }
        }

        public string DebuggerDisplay
        {
            get
            {
                // The sub-parameter is shown in parentheses before the value dependency and value,
                // which differs from the property order.
                return string.Format("{0}: {1} {2} {3} ({4}) {5} {6}", PositionType, Group.DebuggerDisplay, Section.DebuggerDisplay, 
                    Parameter.DebuggerDisplay, SubParameter.DebuggerDisplay, 
                    ValueDependency.DebuggerDisplay, Value.DebuggerDisplay);
            }
        }

        public override int GetHashCode()
        {
            // Sums the six entry hashes and the PositionType hash; a fresh position contributes -1
            // per level, so -6 plus the hash of Name.
            return (Group.GetHashCode() + Section.GetHashCode() + 
                Parameter.GetHashCode() + SubParameter.GetHashCode() + ValueDependency.GetHashCode() +
                Value.GetHashCode() + PositionType.GetHashCode());
        }
    }
}
