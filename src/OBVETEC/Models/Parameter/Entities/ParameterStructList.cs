namespace Vector.OBVETEC.Models.Parameter.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    using Vector.OBVETEC.Models.Parameter.ModelCommon;
    using Vector.OBVETEC.Models.Parameter.Validation;
    using Vector.Reusable.ModelFramework;
    using Vector.OBVETEC.Models.Parameter.Reusables;

    /// <summary>
    /// A parameter struct list
    /// </summary>
    public class ParameterStructList : DataModelObject, IModelObjectLinkSource, IParameterList, IValidationEntity
    {
        /// <summary>
        /// Member variable for Name.
        /// </summary>
        [DumpIdentifier]
        private string mName = string.Empty;

        /// <summary>
        /// Member variable for InfoString.
        /// </summary>
        private string mInfoString = string.Empty;

        /// <summary>
        /// Member variable for namespace.
        /// </summary>
        [Link(Type = (int)EnumLinkType.ParameterListSet2Namespace)]
        private Namespace mNamespace;

        /// <summary>
        /// Member variable for the set of parameter struct lists.
        /// </summary>
        [Child]
        private ParameterListSet mParameterListCollection;

        /// <summary>
        /// Gets or sets list name
        /// </summary>
        public string Name
        {
            get
            {
                return mName;
            }

            set
            {
                // Returning early on an equal value avoids a change notification and an undo entry
                // for a no-op.
                if (mName == value)
                {
                    return;
                }

                SetProperty(mName, value, val => { mName = val; });
            }
        }

        /// <summary>
        /// Gets the fully qualified name
        /// </summary>
        public string FullyQualifiedName
        {
            get
            {
                // The name is combined with the current namespace on each read, so it follows
                // renames of either.
                return NamespaceExt.GenerateFullyQualifiedName(Namespace, Name);
            }
        }

        /// <summary>
        /// Gets or sets the info string
        /// </summary>
        public string InfoString
        {
            get
            {
                return mInfoString;
            }

            set
            {
                // Returning early on an equal value avoids a change notification for a no-op.
                if (mInfoString == value)
                {
                    return;
                }

                SetProperty(mInfoString, value, val => { mInfoString = val; });
            }
        }

        /// <summary>
        /// Gets or sets the namespace
        /// </summary>
        public INamespace Namespace
        {
            get
            {
                return mNamespace;
            }

            set
            {
                var ns = value as Namespace;
                // A non-null namespace of a type other than Namespace is ignored. Only null or a
                // Namespace instance changes the link.
                if (mNamespace == ns ||
                    (ns == null && value != null))
                {
                    return;
                }

                // SetSingleRef keeps the direct link registered, so LinkedObjectDeleted is called
                // if the namespace is deleted.
                SetSingleRef(ref mNamespace, ns, val => { mNamespace = val; });

                // This notification is sent in addition to SetSingleRef, so FullyQualifiedName,
                // which depends on the namespace, can be picked up by listeners.
                ExplicitNotifyPostPropChange();
            }
        }

        /// <summary>
        /// Gets the parameter list set
        /// </summary>
        public ParameterListSet ParameterLists
        {
            get
            {
                // The set is created on first access, so this never returns null.
                return CreateOrGetObjectSet(ref mParameterListCollection, () => new ParameterListSet(this));
            }
        }

        /// <summary>
        /// Gets root object of this parameter struct list.
        /// </summary>
        public ParameterFileSection ParentSection
        {
            get
            {
                // This is null when the logical parent is not a ParameterFileSection.
                return LogicalParent as ParameterFileSection;
            }
        }

        /// <summary>
        /// Gets the base model.
        /// </summary>
        public ParameterDB ParameterDB
        {
            get
            {
                // Requires a ParameterFileSection parent. Without one, ParentSection is null and
                // this throws.
                return ParentSection.ParameterDB;
            }
        }

        /// <summary>
        /// Copys the current object to the target modelObject.
        /// </summary>
        /// <param name="modelObject"> The target ModelObject. </param>
        public override void CopyTo(ModelObject modelObject)
        {
            var target = modelObject as ParameterStructList;
            if (target == null)
            {
                return;
            }

            target.Name = Name;
            target.InfoString = InfoString;
            
            var ns = Namespace as Namespace;
            if (ns != null)
            {
                // The namespace is looked up in the target's own database instead of sharing the
                // source instance. The target must already sit under a section so ParameterDB
                // resolves.
                target.Namespace = target.ParameterDB.Namespaces.GetNamespaceByNsAndChildNsName(ns);
            }

            // Nested lists are copied into the target's own set, which is created on first access.
            ParameterLists.CopyTo(target.ParameterLists);
        }

        #region IModelObjectLinkSource Members

        /// <summary>
        /// Method Called on delete of a linked object
        /// </summary>
        /// <param name="linkDestination">The object to unlink</param>
        public void LinkedObjectDeleted(ModelObject linkDestination)
        {
            // The link is cleared when its namespace is deleted. FullyQualifiedName is then built
            // with no namespace.
            if (linkDestination == mNamespace)
            {
                SetSingleRef(ref mNamespace, null, val => { mNamespace = val; });
            }
        }
        #endregion

        #region Invalid value products
        /// <summary>
        /// Gets or sets ValueType
        /// </summary>
        public EnumParameterValueType ValueType
        {
            get
            {
                // A struct list holds no value of its own, so it always reports Unspec and ignores
                // writes.
                return EnumParameterValueType.Unspec;
            }

            set
            {
                /* Nothing */
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value is auto type
        /// </summary>
        public bool ValueAutoType
        {
            get
            {
                return false;
            }

            set
            {
                /* Nothing */
            }
        }

        /// <summary>
        /// Gets the GetParameterValueListDependencies.
        /// </summary>
        public IList<IParameterValueDependency> GetParameterValueListDependencies
        {
            get
            {
                // A struct list has no value dependencies, and callers get null rather than an
                // empty list.
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// ParameterStructListSet which holds ParameterStructLists
    /// </summary>
    public class ParameterStructListSet : ModelObjectSetWithFactory<ParameterStructList>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterStructListSet"/> class.
        /// </summary>
        /// <param name="holderModelObject">The parent object</param>
        internal ParameterStructListSet(ModelObject holderModelObject)
            : base(holderModelObject)
        {
        }

        /// <summary>
        /// Method to copy to parameter struct list set to a target object.
        /// </summary>
        public void CopyTo(ParameterStructListSet modelObject)
        {
            foreach (var item in this)
            {
                try
                {
                    // Dynamic dispatch picks the DoCopyTo overload by each item's runtime type.
                    // Items that fit no overload throw RuntimeBinderException and are skipped, so
                    // the target gets copies of the matching items only.
                    DoCopyTo((dynamic)item, (dynamic)modelObject);
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Revolve method used to distiguish a PreprocessorDirectiveGroup from a DataModelObject.
        /// </summary>
        /// <param name="modelObject"> DataModelObject to be copied. </param>
        /// <param name="parent"> Parent model object. </param>
        private static void DoCopyTo(DataModelObject modelObject, ModelObjectSetWithFactory<ParameterStructList> parent)
        {
            // A fresh list is created and added to the target set first, so it has a parent before
            // CopyTo runs and reads target.ParameterDB.
            var p = parent.CreateAndAdd<ParameterStructList>();
            modelObject.CopyTo(p);
        }
    }

    /// <summary>
    /// A set of parameter values.
    /// </summary>
    public class ParameterValueSet : ModelObjectSetWithFactory<ParameterValue>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterValueSet"/> class.
        /// </summary>
        /// <param name="holderModelObject">The parent object</param>
        internal ParameterValueSet(ModelObject holderModelObject)
            : base(holderModelObject)
        {
        }

    }

    /// <summary>
    /// A strongly typed parameter value.
    /// </summary>
    public class ParameterValue : DataModelObject
    {
        /// <summary>
        /// union of possible typed values which will be set depending on the ValueType 
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct CompositeValue
        {
            /// <summary>
            /// Integer value
            /// </summary>
            [FieldOffset(0)]
            public long IntegerValue;

            /// <summary>
            /// Double value
            /// </summary>
            [FieldOffset(0)]
            public double DoubleValue;
        }

        /// <summary>
        /// Member variable that contains the string value if parameter is not an integer or float or a string consisting vBasic values.
        /// </summary>
        private string mStringValue = string.Empty;
        private string mOriginalStringValue = string.Empty;

        /// <summary>
        /// Member variable that contains the typed parameter value.
        /// </summary>
        private CompositeValue mCompositeValue;

        /// <summary>
        /// Member variable that contains the binary parameter value.
        /// </summary>
        private IList<byte> mDataValue;

        /// <summary>
        /// Member variable that contains the source of the value
        /// </summary>
        private EnumSymbolicValueSourceType mSymbolicValueSourceType;

        #region IValidationModelObject implementation

        [DumpIdentifier]
        public string DumpIdentifier
        {
            get
            {
                switch (ValueType)
                {
                    case EnumParameterValueType.Integer:
                        if (IsUInt64Value)
                        {
                            // For unsigned values the stored long is read back as ulong, so a
                            // stored -1 is shown as 18446744073709551615.
                            return ((ulong)mCompositeValue.IntegerValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            return mCompositeValue.IntegerValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }

                    case EnumParameterValueType.Float:
                        return mCompositeValue.DoubleValue.ToString(System.Globalization.CultureInfo.InvariantCulture);

                    case EnumParameterValueType.String:
                        return mStringValue;

                    case EnumParameterValueType.Data:
                        // Read through DataValue, so auto-typed values count; no bytes give no text.
                        var dataValue = DataValue;
                        string hexVal = dataValue != null ? BitConverter.ToString(dataValue.ToArray()) : string.Empty;
                        // BitConverter gives "01-AB-FF". Replacing the dashes gives "01 AB FF".
                        hexVal = hexVal.Replace("-", " ");
                        return hexVal;

                    case EnumParameterValueType.Unspec:
                    case EnumParameterValueType.Signal:
                    case EnumParameterValueType.EnvvarInt:
                    case EnumParameterValueType.EnvvarFloat:
                    case EnumParameterValueType.EnvvarString:
                    case EnumParameterValueType.EnvvarData:
                    case EnumParameterValueType.SysvarInt:
                    case EnumParameterValueType.SysvarLongLong:
                    case EnumParameterValueType.SysvarFloat:
                    case EnumParameterValueType.SysvarString:
                    case EnumParameterValueType.SysvarData:
                    case EnumParameterValueType.SysvarIntArray:
                    case EnumParameterValueType.SysvarFloatArray:
                        // Symbolic and variable types keep no typed value, so they are identified
                        // by the text as it was entered.
                        return mOriginalStringValue;

                    default:
                        return "Invalid Value Type";
                }
            }
        }

        /// <summary>
        /// Special Implementation, to allow casting when switching between ValueAutoType or not.
        /// </summary>
        /// <returns>converted value</returns>
        private InternalParameterValue GetAutoValue()
        {
            return ParameterValueConvert.GetValue(OriginalStringValue, ValueType);
        }

        #endregion IValidationModelObject implementation

        /// <summary>
        /// Gets or sets the integer value
        /// </summary>
        public long IntegerValue
        {
            get
            {
                // In auto type mode every read parses OriginalStringValue again, and the value
                // stored by the setter is ignored.
                if (ValueAutoType)
                {
                    return GetAutoValue().mIntegerValue;
                }

                return mCompositeValue.IntegerValue;
            }

            set
            {
                // IntegerValue and DoubleValue share the same 8 bytes in CompositeValue, so
                // setting one overwrites the other. Only the one that matches ValueType is
                // meaningful.
                SetProperty(mCompositeValue.IntegerValue, value, val => { mCompositeValue.IntegerValue = val; });
            }
        }

        public bool IsUInt64Value
        { 
            get
            {
                if (ValueType == EnumParameterValueType.Integer)
                {
                    long tempInt64;
                    bool isUInt64Value;
                    // Decimal parsing is tried first and hex only after it fails. Either way the
                    // unsigned flag comes from how the text parsed, not from the stored long.
                    if (ParameterModelStringUtil.TryParse(OriginalStringValue, out tempInt64, out isUInt64Value))
                    {
                        return isUInt64Value;
                    }
                    else if (ParameterModelStringUtil.IsHexValue(OriginalStringValue, out tempInt64, out isUInt64Value))
                    {
                        return isUInt64Value;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets or sets the double value
        /// </summary>
        public double DoubleValue
        {
            get
            {
                if (ValueAutoType)
                {
                    return GetAutoValue().mDoubleValue;
                }

                return mCompositeValue.DoubleValue;
            }

            set
            {
                // This writes the same storage as IntegerValue, so it replaces any integer stored
                // before.
                SetProperty(mCompositeValue.DoubleValue, value, val => { mCompositeValue.DoubleValue = val; });
            }
        }

        /// <summary>
        /// Gets or sets the string value.
        /// </summary>
        public string StringValue
        {
            get
            {
                if (ValueAutoType)
                {
                    return GetAutoValue().mStringValue;
                }

                return mStringValue;
            }

            set
            {
                SetProperty(mStringValue, value, val => { mStringValue = val; });
            }
        }

        /// <summary>
        /// Gets or sets the binary value
        /// </summary>
        public IList<byte> DataValue
        {
            get
            {
                if (ValueAutoType)
                {
                    return GetAutoValue().mDataValue;
                }

                return mDataValue;
            }

            set
            {
                SetProperty(mDataValue, value, val => { mDataValue = val; });
            }
        }

        /// <summary>
        /// Gets or sets the string value.
        /// </summary>
        [DumpIdentifier]
        public string OriginalStringValue
        {
            get
            {
                return mOriginalStringValue;
            }

            set
            {
                // Returning early on an equal value avoids change tracking and cache invalidation.
                if (mOriginalStringValue == value)
                {
                    return;
                }

                SetProperty(mOriginalStringValue, value, val => { mOriginalStringValue = val; });
            }
        }

        public void SetOriginalStringValue(string originalString)
        {
            // Unlike the OriginalStringValue setter, this skips SetProperty, so no change is
            // tracked and PropertyChangedCallback does not run to invalidate the caches.
            mOriginalStringValue = originalString;
        }

        /// <summary>
        /// Gets the <see cref="EnumParameterValueType"/> of this parameter value.
        /// </summary>
        public EnumParameterValueType ValueType
        {
            get
            {
                // The type belongs to the container two levels up, not to the value. With no such
                // container the value is treated as Integer. LogicalParent itself must be set
                // before this is read.
                var parent = LogicalParent.LogicalParent as IParameterValueContainer;
                if (parent != null)
                {
                    return parent.ValueType;
                }

                return EnumParameterValueType.Integer;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the value is an auto type
        /// </summary>
        public bool ValueAutoType
        {
            get
            {
                // Has the same grandparent lookup as ValueType. Auto type is off when no container
                // is found.
                var parent = LogicalParent.LogicalParent as IParameterValueContainer;
                return parent != null ? parent.ValueAutoType : false;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="EnumSymbolicValueSourceType"/> of this value (direct / constant / define / variable).
        /// </summary>
        public EnumSymbolicValueSourceType SymbolicValueSourceType
        {
            get
            {
                // The source kind is reported only for types that support value table entries. For
                // other types the stored source is kept but read as None.
                if (!ParameterValueConvert.SupportsValueTableEntries(ValueType))
                {
                    return EnumSymbolicValueSourceType.None;
                }

                return mSymbolicValueSourceType;
            }

            set
            {
                // This is a plain field write, with no change tracking and no cache invalidation.
                mSymbolicValueSourceType = value;
            }
        }

        /// <summary>
        /// Overrides the ToString method.
        /// </summary>
        /// <returns>The parameter value as a string.</returns>
        public override string ToString()
        {
            switch (ValueType)
            {
                case EnumParameterValueType.Integer:
                    var intValue = IntegerValue;
                    // Unsigned values are shown as ulong, as in DumpIdentifier.
                    var intText = IsUInt64Value ? ((ulong)intValue).ToString(System.Globalization.CultureInfo.InvariantCulture) : intValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    return intText + " (source: " + SymbolicValueSourceType + ")";

                case EnumParameterValueType.String:
                    return StringValue;

                case EnumParameterValueType.Float:
                    var doubleValue = DoubleValue;
                    // "0.##" keeps at most two decimals, so 3.14159 shows as "3.14" and 2.0 as
                    // "2".
                    return doubleValue.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " (source: " + SymbolicValueSourceType + ")";

                case EnumParameterValueType.Data:
                    string hexString = string.Empty;
                    if (DataValue != null)
                    {
                        string text = BitConverter.ToString(this.DataValue.ToArray());
                        hexString = text.Replace("-", " ");
                    }
                    else
                    {
                        hexString = "Internal Error";
                    }

                    return hexString;
                default:                    
                    return OriginalStringValue;
            }            
        }

        /// <summary>
        /// Copies the ParameterValue to another ModelObject
        /// </summary>
        /// <param name="modelObject">The ModelObject to copy the parameter value to</param>
        public override void CopyTo(ModelObject modelObject)
        {
            var target = modelObject as ParameterValue;
            if (target == null)
            {
                return;
            }

            target.DataValue = DataValue;
            // Because of the shared storage, copying DoubleValue also carries the bits an integer
            // value is stored in.
            target.DoubleValue = DoubleValue;
            target.StringValue = StringValue;
            // OriginalStringValue is copied too, so auto type reads on the target parse the same
            // text as the source.
            target.OriginalStringValue = OriginalStringValue;
            target.SymbolicValueSourceType = SymbolicValueSourceType;
        }

        /// <summary>
        /// Reacts the delete of a value and invalidates caches.
        /// </summary>
        /// <returns>A value indicating whether the delete was successfull.</returns>
        public override bool ObjectDeletedCallback()
        {
            /* invalidate value list cache */
            ParameterModel.InvalidateCaches();
            // Caches are cleared before the base callback runs, so code run by the base callback
            // sees no stale value lists.
            return base.ObjectDeletedCallback();
        }

        /// <summary>
        /// Reacts the creation of a value and invalidates caches.
        /// </summary>
        /// <returns>A value indicating whether the creation was successfull.</returns>
        public override bool ObjectCreatedCallback()
        {
            /* invalidate value list cache */
            ParameterModel.InvalidateCaches();
            return base.ObjectCreatedCallback();
        }

        /// <summary>
        /// Property changed callback.
        /// </summary>
        /// <returns>A value indicating whether the callback was successfull.</returns>
        public override bool PropertyChangedCallback()
        {
            /* invalidate value list cache */
            ParameterModel.InvalidateCaches();
            return base.PropertyChangedCallback();
        }
    }
}
