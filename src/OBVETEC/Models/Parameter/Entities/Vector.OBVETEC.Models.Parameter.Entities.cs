/*
 * Models the sections of a parameter file and the named lists and structs of parameter values they
 * hold, as data model objects. An abstract section base carries selectors, an optional default
 * selector and a selector type; four concrete section kinds each own one child collection, exposed
 * uniformly through IParameterLists and summarised by ParameterCount. Copying runs top-down: a
 * set's CopyTo uses dynamic dispatch to create a target object of the same concrete type in the
 * target set, then that object's CopyTo copies scalar properties before child collections. A
 * ParameterList's value type is either stored explicitly or derived from all of its values through
 * caches on the parameter model. Navigation to the ParameterDB climbs LogicalParent from list or
 * struct to section to ParameterGroup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Vector.Reusable.ModelFramework;
using Vector.OBVETEC.Models.Parameter.ModelCommon;
using Vector.OBVETEC.Models.Parameter.Validation;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    /// <summary>
    /// Abstract base of the four section kinds; as an IMasterObjectContainer it drops its
    /// default-selector reference when that selector is deleted.
    /// </summary>
    public abstract class ParameterFileSection : DataModelObject, IMasterObjectContainer
    {
        [Child]
        private SelectorSet mSelectors;

        [Child]
        private DefaultSelector mDefaultSelector;

        [Child]
        private EnumSelectorType mSelectorType;

        public SelectorSet Selectors
        {
            get
            {
                // The delegate is the factory handed to CreateOrGetObjectSet, building a
                // SelectorSet with this section as holder; the helper fills mSelectors through the
                // ref.
                return CreateOrGetObjectSet(ref mSelectors, delegate { return new SelectorSet(this); });
            }
        }

        /// <summary>
        /// Subclasses define the count differently: the scalar section counts its parameters, the
        /// scalar-list section counts its lists, and both struct sections report 1.
        /// </summary>
        public abstract int ParameterCount
        {
            get;
        }

        public DefaultSelector DefaultSelector
        {
            // Null until CreateDefaultSelector has run or after the selector is deleted, which is
            // why CopyTo checks it before copying.
            get { return mDefaultSelector; }
        }

        public DefaultSelector CreateDefaultSelector()
        {
            // Goes through SetSingleRef with a fresh selector, so a second call swaps in a new
            // instance; the returned value is whatever the delegate stored in the field.
            SetSingleRef(ref mDefaultSelector, new DefaultSelector(), delegate(DefaultSelector val) { mDefaultSelector = val; });
            return mDefaultSelector;
        }

        public abstract EnumParameterType ParameterType
        {
            get;
        }

        public EnumSelectorType SelectorType
        {
            get
            {
                return mSelectorType;
            }

            set
            {
                // Skipping equal values means no SetProperty call, and so no change handling, for
                // a no-op assignment.
                if (mSelectorType == value)
                {
                    return;
                }

                SetProperty(mSelectorType, value, delegate(EnumSelectorType val) { mSelectorType = val; });
            }
        }

        /// <summary>
        /// A plain auto-property that bypasses SetProperty, unlike SelectorType, but CopyTo still
        /// carries it over.
        /// </summary>
        public bool IsMultiRecord { get; set; }

        public ParameterDB ParameterDB
        {
            get
            {
                // Requires the logical parent to be a ParameterGroup; otherwise ParameterGroup
                // yields null and this access throws a NullReferenceException.
                return ParameterGroup.ParameterDB;
            }
        }

        public ParameterGroup ParameterGroup
        {
            get
            {
                return LogicalParent as ParameterGroup;
            }
        }

        /// <summary>
        /// A target that is not a ParameterFileSection is left untouched; otherwise flags, then
        /// selectors, then the default selector are copied.
        /// </summary>
        public override void CopyTo(ModelObject modelObject)
        {
            var modelObj = modelObject as ParameterFileSection;
            if (modelObj == null)
            {
                return;
            }

            modelObj.IsMultiRecord = IsMultiRecord;
            modelObj.SelectorType = SelectorType;

            // One new selector is created on the target per source selector and then filled by the
            // source's CopyTo; nothing here clears selectors the target already had.
            foreach (Selector slt in Selectors)
            {
                Selector selector = ModelObjectFactory.CreateSelector(modelObj, -1);
                slt.CopyTo(selector);
            }

            // The target gets a default selector only when the source has one; otherwise the
            // target's current default selector is left as it is.
            if (this.DefaultSelector != null)
            {
                DefaultSelector value = ModelObjectFactory.CreateDefaultSelector(modelObj);
                this.DefaultSelector.CopyTo(value);
            }
        }

        /// <summary>
        /// Only the default selector is handled; any other deleted object passed in is ignored.
        /// </summary>
        public void MustDeleteMasterObject(ModelObject modelObject)
        {
            if (modelObject == mDefaultSelector)
            {
                SetSingleRef(ref mDefaultSelector, null, delegate(DefaultSelector val) { mDefaultSelector = val; });
            }
        }

        /// <summary>
        /// Each subclass returns its own child set here, so callers can walk lists or structs
        /// without knowing the section kind.
        /// </summary>
        public abstract IEnumerable<IParameterList> IParameterLists { get; }
    }
    /// <summary>
    /// Section whose content is a flat set of parameters.
    /// </summary>
    public class ScalarParameterFileSection : ParameterFileSection
    {
        [Child]
        private ParameterSet mParameters;

        public ParameterSet Parameters
        {
            get
            {
                return CreateOrGetObjectSet(ref mParameters, delegate { return new ParameterSet(this); });
            }
        }

        public override int ParameterCount
        {
            get
            {
                return Parameters.Count;
            }
        }

        public override void CopyTo(ModelObject modelObject)
        {
            // The type check runs before base.CopyTo so that a target of another section kind
            // receives nothing at all, not even the base properties.
            var modelObj = modelObject as ScalarParameterFileSection;
            if (modelObj == null)
            {
                return;
            }
            // Base state (flags, selectors, default selector) is copied first, then the
            // parameters.
            base.CopyTo(modelObject);

            this.Parameters.CopyTo(modelObj.Parameters);
        }

        public override EnumParameterType ParameterType
        {
            get { return EnumParameterType.Scalar; }
        }

        public override IEnumerable<IParameterList> IParameterLists
        {
            get 
            {
                return Parameters;
            }
        }
    }
    /// <summary>
    /// Section whose content is a set of ParameterList objects.
    /// </summary>
    public class ScalarListParameterFileSection : ParameterFileSection
    {
        [Child]
        private ParameterListSet mParameterLists;

        public ParameterListSet ParameterLists
        {
            get
            {
                return CreateOrGetObjectSet(ref mParameterLists, delegate { return new ParameterListSet(this); });
            }
        }

        public override int ParameterCount
        {
            get
            {
                // One per list, however many values each list holds.
                return ParameterLists.Count;
            }
        }

        public override void CopyTo(ModelObject modelObject)
        {
            var modelObj = modelObject as ScalarListParameterFileSection;
            if (modelObj == null)
            {
                return;
            }
            base.CopyTo(modelObject);

            this.ParameterLists.CopyTo(modelObj.ParameterLists);
        }

        public override EnumParameterType ParameterType
        {
            get { return EnumParameterType.List; }
        }

        public override IEnumerable<IParameterList> IParameterLists
        {
            get
            {
                return ParameterLists;
            }
        }
    }
    /// <summary>
    /// Section whose content is a set of ParameterStruct objects.
    /// </summary>
    public class StructParameterFileSection : ParameterFileSection
    {
        [Child]
        private ParameterStructSet mParameterStruct;

        public ParameterStructSet ParameterStruct
        {
            get
            {
                return CreateOrGetObjectSet(ref mParameterStruct, delegate { return new ParameterStructSet(this); });
            }
        }

        public override int ParameterCount
        {
            get
            {
                // Fixed at 1 regardless of how many structs or parameters the set holds.
                return 1;
            }
        }

        public override void CopyTo(ModelObject modelObject)
        {
            var modelObj = modelObject as StructParameterFileSection;
            if (modelObj == null)
            {
                return;
            }
            base.CopyTo(modelObject);

            this.ParameterStruct.CopyTo(modelObj.ParameterStruct);
        }

        public override EnumParameterType ParameterType
        {
            get { return EnumParameterType.Set; }
        }

        public override IEnumerable<IParameterList> IParameterLists
        {
            get { return this.ParameterStruct; }
        }
    }
    /// <summary>
    /// Section whose content is a set of parameter struct lists.
    /// </summary>
    public class StructListParameterFileSection : ParameterFileSection
    {
        [Child]
        private ParameterStructListSet mParameterStructList;

        public ParameterStructListSet ParameterStructList
        {
            get
            {
                return CreateOrGetObjectSet(ref mParameterStructList, delegate { return new ParameterStructListSet(this); });
            }
        }

        // one struct list = one struct
        public override int ParameterCount
        {
            get
            {
                return 1;
            }
        }

        public override void CopyTo(ModelObject modelObject)
        {
            var modelObj = modelObject as StructListParameterFileSection;
            if (modelObj == null)
            {
                return;
            }
            base.CopyTo(modelObject);

            this.ParameterStructList.CopyTo(modelObj.ParameterStructList);
        }

        public override EnumParameterType ParameterType
        {
            get { return EnumParameterType.SetList; }
        }

        public override IEnumerable<IParameterList> IParameterLists
        {
            get { return this.ParameterStructList; }
        }
    }
    /// <summary>
    /// Holds sections of mixed concrete kinds, so copying must recreate each with its own runtime
    /// type.
    /// </summary>
    public class ParameterFileSectionSet : AbstractObjectSetWithFactory<ParameterFileSection>
    {
        internal ParameterFileSectionSet(ModelObject holderModelObject)
            : base(holderModelObject)
        { }

        public void CopyTo(ParameterFileSectionSet modelObject)
        {
            foreach (ParameterFileSection modelObj in this)
            {
                // set called functions dynamically
                // -> the correct overload will be called based on the modelobj runtime type
                try
                {
                    // The dynamic binder resolves against runtime types and the caller's
                    // accessibility, so the private overloads below are found; for example a
                    // StructParameterFileSection binds to the StructParameterFileSection overload.
                    DoCopyTo((dynamic)modelObj, (dynamic)modelObject);
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // no overload for this runtime type: the object is skipped
                }
            }
        }

        #region CopyTo helper methods for the overloaded functions

        /// <summary>
        /// Creates a target of the same concrete type so the subclass CopyTo passes its type check;
        /// the three overloads below follow the same pattern for their section kinds.
        /// </summary>
        private static void DoCopyTo(ScalarParameterFileSection modelObject, ParameterFileSectionSet parent)
        {
            ScalarParameterFileSection modelObj = parent.CreateAndAdd<ScalarParameterFileSection>();
            modelObject.CopyTo(modelObj);
        }

        private static void DoCopyTo(ScalarListParameterFileSection modelObject, ParameterFileSectionSet parent)
        {
            ScalarListParameterFileSection modelObj = parent.CreateAndAdd<ScalarListParameterFileSection>();
            modelObject.CopyTo(modelObj);
        }

        private static void DoCopyTo(StructParameterFileSection modelObject, ParameterFileSectionSet parent)
        {
            StructParameterFileSection modelObj = parent.CreateAndAdd<StructParameterFileSection>();
            modelObject.CopyTo(modelObj);
        }

        private static void DoCopyTo(StructListParameterFileSection modelObject, ParameterFileSectionSet parent)
        {
            StructListParameterFileSection modelObj = parent.CreateAndAdd<StructListParameterFileSection>();
            modelObject.CopyTo(modelObj);
        }

        #endregion
    }
    /// <summary>
    /// A named list of parameter values grouped by dependencies, placed either directly in a
    /// section or inside a ParameterStructList, with a namespace link and a stored or derived value
    /// type.
    /// </summary>
    public class ParameterList : DataModelObject, IModelObjectLinkSource, IParameterList, IValidationEntity, IParameterValueContainer
    {
        [DumpIdentifier]
        private string mName = string.Empty;

        private EnumParameterValueType mParameterValueType;
        /// <summary>
        /// Starts true, so ValueType is derived from the values until auto typing is switched off.
        /// </summary>
        private bool mParameterValueAutoType = true;

        private string mInfoString = string.Empty;

        [Child]
        private ParameterValueListDependencySet mParameterValueListDependencyCollection;

        /// <summary>
        /// Link to the namespace; LinkedObjectDeleted clears it when that namespace is deleted.
        /// </summary>
        [Link(Type = (int)EnumLinkType.ParameterList2Namespace)]
        private Namespace mNamespace = null;

        public string Name
        {
            get
            {
                return mName;
            }

            set
            {
                SetProperty(mName, value, delegate(string val) { mName = val; });
            }
        }

        public string FullyQualifiedName
        {
            get
            {
                // Inside a struct list the struct list's name becomes part of the name, e.g.
                // namespace N, struct list S and list p are passed as (N, S, p) instead of (N, p).
                if (ParentStructList != null)
                {
                    return NamespaceExt.GenerateFullyQualifiedName(Namespace, ParentStructList.Name, Name);
                }
                else
                {
                    return NamespaceExt.GenerateFullyQualifiedName(Namespace, Name);
                }
            }
        }

        public EnumTechnicalParameterValueType TechnicalValueType
        {
            get
            {
                // Only Integer lists get a technical type; any other effective ValueType,
                // including an auto-derived one, gives Unspec, so this may consult both caches in
                // turn.
                return (ValueType != EnumParameterValueType.Integer)
                    ? EnumTechnicalParameterValueType.Unspec
                    : GetBestFittingTechnicalValueType();
            }
        }

        private EnumTechnicalParameterValueType GetBestFittingTechnicalValueType()
        {
            EnumTechnicalParameterValueType enumTechnicalParameterValueType;

            // Cache hit returns directly; on a miss the type is computed from every value of this
            // list, stored and returned.
            if (this.ParameterModel.BestFittingTechnicalValueTypeCache.TryGetBestFittingValueTypeFromCache(this, out enumTechnicalParameterValueType))
            {
                return enumTechnicalParameterValueType;
            }

            return this.ParameterModel.BestFittingTechnicalValueTypeCache.CacheAndGetBestFittingValueType(this, AllValues);
        }

        public bool ValueAutoType
        {
            get
            {
                return mParameterValueAutoType;
            }

            set
            {
                if (mParameterValueAutoType != value)
                {
                    // Switching auto typing on overwrites the stored type with the derived one;
                    // switching it off keeps whatever the field last held, either an explicit type
                    // or the type derived when auto typing was last enabled.
                    SetProperty(mParameterValueAutoType, value, delegate(bool val)
                    {
                        mParameterValueAutoType = val;

                        if (val) // auto type was set to true
                        {
                            // determine best fitting value type
                            mParameterValueType = GetBestFittingValueType();
                        }                        
                    });
                }
            }
        }

        private EnumParameterValueType GetBestFittingValueType()
        {
            EnumParameterValueType enumParameterValueType = EnumParameterValueType.Unspec;
            if (this.ParameterModel.BestFittingValueTypeCache.TryGetBestFittingValueTypeFromCache(this, out enumParameterValueType))
            {
                return enumParameterValueType;
            }
            else
            {
                return this.ParameterModel.BestFittingValueTypeCache.CacheAndGetBestFittingValueType(this, AllValues);
            }
        }

        public EnumParameterValueType ValueType
        {
            get
            {
                // With auto typing on, the stored field is ignored and the type is always derived
                // through the cache.
                return (mParameterValueAutoType)
                    ? GetBestFittingValueType()
                    : mParameterValueType;
            }

            set
            {
                // Compares against the stored field, not the getter, so while auto typing is on a
                // set still writes the field even though the getter keeps returning the derived
                // type.
                if (mParameterValueType != value)
                {
                    EnumParameterValueType oldValueType = mParameterValueType;
                    SetProperty(oldValueType, value, delegate(EnumParameterValueType val) { mParameterValueType = val; });

                    // Values are re-evaluated only on an actual change to a type that supports
                    // value table entries.
                    if (ParameterValueConvert.SupportsValueTableEntries(value))
                    {
                        UpdateParameterValuesForValueTableTypes();
                    }
                }                
            }
        }

        /// <summary>
        /// re-evaluates the value source and string value of all parameter values
        /// </summary>
        private void UpdateParameterValuesForValueTableTypes()
        {
            // Each value is re-parsed from its OriginalStringValue, which stays unchanged, so
            // repeated type changes always start from the same source text.
            foreach (ParameterValue value in AllValues)
            {
                string convStr = value.OriginalStringValue;
                // The conversion takes the string by ref and may rewrite it; the rewritten text
                // becomes the StringValue, paired with the detected source type.
                value.SymbolicValueSourceType = ParameterValueConvert.GetValueSourceFromString(ref convStr);
                value.StringValue = convStr;
            }
        }

        private IList<ParameterValue> AllValues
        {
            get
            {
                // Flattens the values of every dependency into a new list; reading
                // ParameterValueListDependencies goes through CreateOrGetObjectSet, so a list with
                // no dependencies yields an empty result.
                return ParameterValueListDependencies
                .SelectMany(dp => dp.GetValues)
                .ToList();
            }
        }

        public string InfoString
        {
            get
            {
                return mInfoString;
            }

            set
            {
                SetProperty(mInfoString, value, delegate(string val) { mInfoString = val; });
            }
        }

        public ParameterValueListDependencySet ParameterValueListDependencies
        {
            get
            {
                return CreateOrGetObjectSet(ref mParameterValueListDependencyCollection, delegate { return new ParameterValueListDependencySet(this); });
            }
        }

        public INamespace Namespace
        {
            get
            {
                return mNamespace;
            }

            set
            {
                var ns = value as Namespace;
                // A non-null value that is not a concrete Namespace is ignored, as is the current
                // namespace; null clears the link.
                if ((ns == mNamespace) || ((ns == null) && (value != null)))
                {
                    return;
                }

                SetSingleRef(ref mNamespace, ns, delegate(Namespace val) { mNamespace = val; });
                // Sent after SetSingleRef has stored the new reference.
                ExplicitNotifyPostPropChange();
            }
        }

        public ParameterStructList ParentStructList
        {
            get
            {
                return LogicalParent as ParameterStructList;
            }
        }

        public ParameterFileSection ParentSection
        {
            get 
            {
                // Inside a struct list the section is found through that struct list; otherwise
                // the logical parent itself must be the section, or the result is null.
                return LogicalParent is ParameterStructList
                    ? (LogicalParent as ParameterStructList).ParentSection
                    : LogicalParent as ParameterFileSection;
            }
        }

        public ParameterDB ParameterDB
        {
            get
            {
                // Throws when no section is reachable, which affects CopyTo's namespace lookup on
                // a detached target.
                return ParentSection.ParameterDB;
            }
        }

        public override void CopyTo(ModelObject modelObject)
        {
            var modelObj = modelObject as ParameterList;
            if (modelObj == null)
            {
                return;
            }

            modelObj.InfoString = InfoString;
            modelObj.Name = Name;
            // Auto typing is copied first: if true, the target derives its type from its own
            // values, which are still empty because dependencies are copied last.
            modelObj.ValueAutoType = ValueAutoType;
            // Then the target's stored type receives the source's effective type, derived or
            // explicit.
            modelObj.ValueType = ValueType;
            Namespace ns = this.Namespace as Namespace;

            if (ns != null)
            {
                // The namespace is resolved in the target's ParameterDB rather than shared, so the
                // target must already sit under a section with a reachable ParameterDB.
                modelObj.Namespace = modelObj.ParameterDB.Namespaces.GetNamespaceByNsAndChildNsName(ns);
            }

            // Values are copied last, after name, type and namespace.
            ParameterValueListDependencies.CopyTo(modelObj.ParameterValueListDependencies);
        }

        public void LinkedObjectDeleted(ModelObject linkDestination)
        {
            if (linkDestination == mNamespace)
            {
                SetSingleRef(ref mNamespace, null, delegate(Namespace val) { mNamespace = val; });
            }
        }

        /// <summary>
        /// Builds a fresh list on each read and reads the field directly, so a list without
        /// dependencies gets an empty list and no set is created.
        /// </summary>
        public IList<IParameterValueDependency> GetParameterValueListDependencies
        {
            get
            {
                var result = new List<IParameterValueDependency>();
                if (mParameterValueListDependencyCollection == null)
                {
                    return result;
                }

                foreach (IParameterValueDependency dep in mParameterValueListDependencyCollection)
                {
                    result.Add(dep);
                }

                return result;
            }
        }
    }
    /// <summary>
    /// Set of ParameterList objects with a set-to-set copy.
    /// </summary>
    public class ParameterListSet : ModelObjectSetWithFactory<ParameterList>
    {
        internal ParameterListSet(ModelObject holderModelObject)
            : base(holderModelObject)
        { }

        public void CopyTo(ParameterListSet modelObject)
        {
            foreach (ParameterList modelObj in this)
            {
                // set called functions dynamically
                // -> the correct overload will be called based on the modelobj runtime type
                try
                {
                    DoCopyTo((dynamic)modelObj, (dynamic)modelObject);
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // no overload for this runtime type: the object is skipped
                }
            }
        }

        #region CopyTo helper methods for the overloaded functions

        /// <summary>
        /// Takes DataModelObject, so every ParameterList element matches this overload and a new
        /// ParameterList is created for it in the target.
        /// </summary>
        private static void DoCopyTo(DataModelObject modelObject, ModelObjectSetWithFactory<ParameterList> parent)
        {
            ParameterList modelObj = parent.CreateAndAdd<ParameterList>();
            modelObject.CopyTo(modelObj);
        }

        #endregion
    }
    /// <summary>
    /// A named struct of parameters with a namespace link; it implements IParameterList with a
    /// fixed Unspec value type, auto typing off and no dependency list.
    /// </summary>
    public class ParameterStruct : DataModelObject, IModelObjectLinkSource, IParameterList, IValidationEntity
    {      
        [Link(Type = (int)EnumLinkType.ParameterStruct2Namespace)]
        private Namespace mNamespace = null;

        [Child]
        private ParameterSet mParameterCollection;

        [DumpIdentifier]
        private string mName = string.Empty;

        private string mInfoString = string.Empty;

        public string Name
        {
            get
            {
                return mName;
            }

            set
            {
                // Equal names return early and skip SetProperty.
                if (value == mName)
                {
                    return;
                }

                SetProperty(mName, value, delegate(string val) { mName = val; });
            }
        }

        public string FullyQualifiedName
        {
            get
            {
                // Unlike ParameterList, no struct-list segment is included, only namespace and
                // name.
                return NamespaceExt.GenerateFullyQualifiedName(Namespace, Name);
            }
        }

        public string InfoString
        {
            get
            {
                return mInfoString;
            }

            set
            {
                if (mInfoString == value)
                {
                    return;
                }

                SetProperty(mInfoString, value, delegate(string val) { mInfoString = val; });
            }
        }

        public INamespace Namespace
        {
            get
            {
                return mNamespace;
            }

            set
            {
                var ns = value as Namespace;
                // Same rule as ParameterList.Namespace: same or non-Namespace values are ignored
                // and null clears the link.
                if ((ns == mNamespace) || ((ns == null) && (value != null)))
                {
                    return;
                }

                SetSingleRef(ref mNamespace, ns, delegate(Namespace val) { mNamespace = val; });
                ExplicitNotifyPostPropChange();
            }
        }

        public ParameterSet Parameters
        {
            get
            {
                return CreateOrGetObjectSet(ref mParameterCollection, delegate { return new ParameterSet(this); });
            }
        }

        public ParameterFileSection ParentSection
        {
            get
            {
                return LogicalParent as ParameterFileSection;
            }
        }

        public ParameterDB ParameterDB
        {
            get
            {
                // Requires a ParameterFileSection as logical parent; otherwise ParentSection is
                // null and this throws.
                return ParentSection.ParameterDB;
            }
        }

        /// <summary>
        /// A target of another type is left untouched; otherwise info string and name are copied,
        /// the namespace is resolved in the target's ParameterDB, and the parameters are copied
        /// last.
        /// </summary>
        public override void CopyTo(ModelObject modelObject)
        {
            var modelObj = modelObject as ParameterStruct;

            if (modelObj == null)
            {
                return;
            }

            modelObj.InfoString = InfoString;
            modelObj.Name = Name;
            Namespace ns = this.Namespace as Namespace;

            if (ns != null)
            {
                modelObj.Namespace = modelObj.ParameterDB.Namespaces.GetNamespaceByNsAndChildNsName(ns);
            }

            Parameters.CopyTo(modelObj.Parameters);
        }

        public void LinkedObjectDeleted(ModelObject linkDestination)
        {
            if (linkDestination == mNamespace)
            {
                SetSingleRef(ref mNamespace, null, delegate(Namespace val) { mNamespace = val; });
            }
        }

        public EnumParameterValueType ValueType
        {
            get
            {
                // Always Unspec; the setter discards any assigned value.
                return EnumParameterValueType.Unspec;
            }
            set
            {
            }
        }

        public bool ValueAutoType
        {
            get
            {
                // Always false; assignments are discarded.
                return false;
            }
            set
            {
            }
        }

        public IList<IParameterValueDependency> GetParameterValueListDependencies
        {
            get
            {
                // Returns null rather than an empty list, so callers going through IParameterList
                // must check for null.
                return null;
            }
        }
    }
    /// <summary>
    /// Set of ParameterStruct objects with a set-to-set copy.
    /// </summary>
    public class ParameterStructSet : ModelObjectSetWithFactory<ParameterStruct>
    {
        internal ParameterStructSet(ModelObject holderModelObject)
            : base(holderModelObject)
        { }

        public void CopyTo(ParameterStructSet modelObject)
        {
            foreach (ParameterStruct modelObj in this)
            {
                // set called functions dynamically
                // -> the correct overload will be called based on the modelobj runtime type
                try
                {
                    DoCopyTo((dynamic)modelObj, (dynamic)modelObject);
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // no overload for this runtime type: the object is skipped
                }
            }
        }

        #region CopyTo helper methods for the overloaded functions

        /// <summary>
        /// Every ParameterStruct element matches this DataModelObject overload and gets a new
        /// ParameterStruct in the target before its contents are copied.
        /// </summary>
        private static void DoCopyTo(DataModelObject modelObject, ModelObjectSetWithFactory<ParameterStruct> parent)
        {
            ParameterStruct modelObj = parent.CreateAndAdd<ParameterStruct>();
            modelObject.CopyTo(modelObj);
        }

        #endregion
    }
}
