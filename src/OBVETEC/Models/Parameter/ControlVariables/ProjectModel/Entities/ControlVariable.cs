/*
 * Describes one control variable: its name and namespace, its value type, the values it may take
 * and the value used at start. The allowed values can be predefined values, min and max, possible
 * values or an optional value table. Simple properties are written only through SetProperty
 * callbacks, and single owned objects only through SetSingleRef. The start value is held twice, as
 * a linked ControlVariableValue and as that value's PersistencyGuid string; the getter resolves
 * the string to the object on demand by searching the project model. MustDeleteMasterObject and
 * LinkedObjectDeleted drop references to removed objects.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;
    using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Visitors;

    [DataContract(Name = "ControlVariable")]
    public class ControlVariable : DataModelObject, IModelObjectLinkSource, IMasterObjectContainer
    {
        [DumpIdentifier, DataMember(Name = "Name")]
        private string mName = string.Empty;
        [DataMember(Name = "Info")]
        private string mInfo = string.Empty;

        [DataMember(Name = "ValueType")]
        private EnumControlVariableValueType mControlVariableValueType;
        [DataMember(Name = "Namespace")]
        private string mNamespace = string.Empty;
        [DataMember(Name = "Tag")]
        private string mTag = string.Empty;

        [DataMember(Name = "PreDefinedValues"), Child]
        private ControlVariableValueSet mPreDefinedValues;
        [DataMember(Name = "Modifiable")]
        private bool mModifiable;
        /// <summary>
        /// Marked Link, unlike the Child members, and paired with mTUStartValueRef, which holds the
        /// linked value's PersistencyGuid so the getter can find the object again when this field
        /// is null.
        /// </summary>
        [DataMember(Name = "TUStartValue"), Link(Type = (int)EnumLinkType.ControlVariable2TUStartValue)]
        private ControlVariableValue mTUStartValue;
        [DataMember(Name = "TUStartValueRef")]
        private string mTUStartValueRef = string.Empty;
        [DataMember(Name = "Min"), Child]
        private SingleValue mMin;
        [DataMember(Name = "Max"), Child]
        private SingleValue mMax;
        [DataMember(Name = "PossibleValues"), Child]
        private SingleValueSet mPossibleValues;
        [DataMember(Name = "ValueTable"), Child]
        private ValueTable mValueTable;

        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                SetProperty(
                    mName,
                    value,
                    val =>
                        {
                            mName = val;
                        });
            }
        }

        public string Info
        {
            get
            {
                return mInfo;
            }
            set
            {
                SetProperty(
                    mInfo,
                    value,
                    val =>
                        {
                            mInfo = val;
                        });
            }
        }
            
        public EnumControlVariableValueType ValueType
        {
            get
            {
                return mControlVariableValueType;
            }
            set
            {
                SetProperty(
                    mControlVariableValueType,
                    value,
                    val =>
                        {
                            mControlVariableValueType = val;
                        });
            }
        }

        public string Namespace
        {
            get
            {
                return mNamespace;
            }

            set
            {
                SetProperty(
                    mNamespace,
                    value,
                    val =>
                        {
                            mNamespace = val;
                        });
            }
        }

        public string Tag
        {
            get
            {
                return mTag;
            }

            set
            {
                SetProperty(
                    mTag,
                    value,
                    val =>
                        {
                            mTag = val;
                        });
            }
        }

        public string FullyQualifiedName
        {
            get
            {
                // Example: Namespace "Powertrain" and Name "Mode" give "Powertrain::Mode"; a null
                // or empty namespace gives just "Mode".
                if (!string.IsNullOrEmpty(Namespace))
                {
                    return string.Format("{0}::{1}", Namespace, Name);
                }
                return Name;
            }
        }

        public ControlVariableValueSet PreDefinedValues
        {
            get
            {
                // The factory lambda builds the set with this variable as holder; Min, Max and
                // ValueTable, by contrast, return their fields directly and stay null until their
                // Create methods run.
                return CreateOrGetObjectSet(
                    ref mPreDefinedValues,
                    () => new ControlVariableValueSet(this));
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
                SetProperty(
                    mModifiable,
                    value,
                    val =>
                        {
                            mModifiable = val;
                        });
            }
        }

        public ControlVariableValue TUStartValue
        {
            get
            {
                // Resolves only when no object is linked but an id string is stored. The
                // ReferenceFinder walks the project model for that id, and a match that is not a
                // ControlVariableValue becomes null through the as-cast.
                if (mTUStartValue == null && !string.IsNullOrEmpty(mTUStartValueRef))
                {
                    var visitor = new ReferenceFinder(mTUStartValueRef);
                    visitor.VisitProjectModel(ProjectModel);
                    // This callback writes only the object field and keeps mTUStartValueRef, so
                    // when nothing is found the field stays null and the next read searches again.
                    SetSingleRef(ref mTUStartValue, visitor.Reference as ControlVariableValue, val => mTUStartValue = val);
                }
                return mTUStartValue;
            }
            set
            {
                SetSingleRef(
                    ref mTUStartValue,
                    value,
                    val =>
                        {
                            mTUStartValue = val;
                            // Keeps the id in step with the link. A value stores its
                            // PersistencyGuid, which that getter creates if the value had none
                            // yet. Null stores an empty string, which turns off the lazy lookup in
                            // the getter.
                            mTUStartValueRef = mTUStartValue == null ? string.Empty : mTUStartValue.PersistencyGuid;
                        });
            }
        }

        public string TUStartValueRef
        {
            get
            {
                // A null field is filled from the linked value's id, or with an empty string when
                // nothing is linked.
                if (mTUStartValueRef == null)
                {
                    mTUStartValueRef = mTUStartValue == null ? string.Empty : mTUStartValue.PersistencyGuid;
                }
                return mTUStartValueRef;
            }
            set
            {
                SetProperty(
                    mTUStartValueRef,
                    value,
                    val =>
                        {
                            // The link is cleared first because that setter's callback writes
                            // mTUStartValueRef as well; writing the new id afterwards keeps it,
                            // and the next TUStartValue read resolves it.
                            TUStartValue = null;
                            mTUStartValueRef = val;
                        });
            }
        }
        
        public SingleValue Min
        {
            get
            {
                return mMin;
            }
        }
        
        public SingleValue CreateMin()
        {
            // Each call swaps in a fresh, empty SingleValue and discards any existing Min;
            // CreateMax and CreateValueTable work the same way for their members.
            SetSingleRef(ref mMin, new SingleValue(), val => mMin = val);
            return mMin;
        }

        public SingleValue Max
        {
            get
            {
                return mMax;
            }
        }
        
        public SingleValue CreateMax()
        {
            SetSingleRef(ref mMax, new SingleValue(), val => mMax = val);
            return mMax;
        }

        public SingleValueSet PossibleValues
        {
            get
            {
                return CreateOrGetObjectSet(
                    ref mPossibleValues,
                    () => new SingleValueSet(this));
            }
        }
        
        public ValueTable ValueTable
        {
            get
            {
                return mValueTable;
            }
        }
        
        public ValueTable CreateValueTable()
        {
            SetSingleRef(ref mValueTable, new ValueTable(), val => mValueTable = val);
            return mValueTable;
        }
        
        /// <summary>
        /// Called when a linked object is deleted; only the start value link and its reference
        /// string are cleared, and nothing else is touched.
        /// </summary>
        public void LinkedObjectDeleted(ModelObject linkDestination)
        {
            // Compared by reference, so only this exact instance clears the start value.
            if (ReferenceEquals(linkDestination, mTUStartValue))
            {
                // Going through the property setter, whose callback also empties mTUStartValueRef,
                // keeps the getter from searching for the deleted value again.
                TUStartValue = null;
            }
        }

        public void MustDeleteMasterObject(ModelObject modelObject)
        {
            // Checks Min, then Max, then ValueTable and clears the first slot holding this exact
            // instance; any other object is left alone here.
            if (ReferenceEquals(modelObject, mMin))
            {
                SetSingleRef(ref mMin, null, val => mMin = val);
                return;
            }
            if (ReferenceEquals(modelObject, mMax))
            {
                SetSingleRef(ref mMax, null, val => mMax = val);
                return;
            }
            if (ReferenceEquals(modelObject, mValueTable))
            {
                SetSingleRef(ref mValueTable, null, val => mValueTable = val);
                return;
            }
        }
    }
}
