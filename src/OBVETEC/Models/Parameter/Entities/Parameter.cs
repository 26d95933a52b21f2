/*
 * A parameter carries a name, an info text, a namespace link and a set of value dependencies. It
 * sits either directly in a parameter file section or inside a parameter struct. Its value type is
 * either stored explicitly or, while auto typing is on, derived from all values of its
 * dependencies through caches held by ParameterModel. Changing the stored type re-parses each
 * value's original text. Copying re-resolves the namespace in the target database before copying
 * the dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.OBVETEC.Models.Parameter.Validation;
using Vector.OBVETEC.Models.Parameter.ModelCommon;
using Vector.Reusable.ModelFramework;



namespace Vector.OBVETEC.Models.Parameter.Entities
{
    public class Parameter : DataModelObject, IModelObjectLinkSource, IParameterList, IValidationEntity,
                             IParameterValueContainer
    {
        [DumpIdentifier] private string mName = string.Empty;
        private EnumParameterValueType mParameterValueType;
        /// <summary>
        /// Auto typing starts on, so a new parameter derives ValueType from its values until
        /// ValueAutoType is turned off.
        /// </summary>
        private bool mParameterValueAutoType = true;

        [Link(Type = (int)EnumLinkType.Parameter2Namespace)]
        private Namespace mNamespace;

        private string mInfoString = string.Empty;

        [Child]
        private ParameterValueDependencySet mParameterValueDependencies;

        #region Properties of parameter object

        public string Name
        {
            get { return mName; }
            set
            {
                // Equal values skip SetProperty, so it runs only on a real change.
                if (mName != value)
                {
                    SetProperty(mName, value, delegate(string val) { mName = val; });
                }
            }
        }

        public string FullyQualifiedName
        {
            get
            {
                // Inside a struct, the struct's name goes between the namespace and the parameter
                // name.
                if (LogicalParent is ParameterStruct)
                {
                    // A parameter _within_ a struct
                    return NamespaceExt.GenerateFullyQualifiedName(Namespace, ParentStruct.Name, Name);
                } else
                {
                    return NamespaceExt.GenerateFullyQualifiedName(Namespace, Name);
                }
            }
        }

        // Important: for bool values, the tech type does _not_ correspond to the check box model
        // For GUI purposes, only the ValueType should be looked at! 
        public EnumTechnicalParameterValueType TechnicalValueType
        {
            get
            {
                // Only integer parameters get a technical type; every other value type reports
                // Unspec.
                if (ValueType != EnumParameterValueType.Integer)
                {
                    return EnumTechnicalParameterValueType.Unspec;
                }
                return GetBestFittingTechnicalValueType();

            }
        }

        /// <summary>
        /// A cache hit returns at once; on a miss the type is computed from all current values and
        /// stored in the cache.
        /// </summary>
        private EnumTechnicalParameterValueType GetBestFittingTechnicalValueType()
        {
            EnumTechnicalParameterValueType retval;

            if (ParameterModel.BestFittingTechnicalValueTypeCache.TryGetBestFittingValueTypeFromCache(this, out retval))
            {
                return retval;
            }
            return ParameterModel.BestFittingTechnicalValueTypeCache.CacheAndGetBestFittingValueType(this, AllValues);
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
                    SetProperty(mParameterValueAutoType, value, delegate(bool val) { mParameterValueAutoType = val; });
                }
            }
        }

        private EnumParameterValueType GetBestFittingValueType()
        {
            EnumParameterValueType retval;
            if (ParameterModel.BestFittingValueTypeCache.TryGetBestFittingValueTypeFromCache(this, out retval))
            {
                return retval;
            }
            return ParameterModel.BestFittingValueTypeCache.CacheAndGetBestFittingValueType(this, AllValues);
        }

        private IList<ParameterValue> AllValues
        {
            get
            {
                // Builds a new list on every read by flattening the values of each dependency in
                // dependency order; reading ParameterValueDependencies creates the set if it is
                // absent.
                return ParameterValueDependencies.SelectMany(dp => dp.GetValues).ToList();
            }
        }

        public EnumParameterValueType ValueType
        {
            // With auto typing on, the stored field is ignored: ValueAutoType true gives the
            // cached best fit of AllValues, and false gives mParameterValueType.
            get { return mParameterValueAutoType ? GetBestFittingValueType() : mParameterValueType; }
            set
            {
                // Compared against the stored field, not the getter. While auto typing is on, a
                // set can therefore change the stored type even though the reported type stays the
                // same.
                if (mParameterValueType != value)
                {
                    SetProperty(mParameterValueType, value, delegate(EnumParameterValueType val) { mParameterValueType = val; });
                    // Refresh all symbolic constants because the context of the valuetype changed
                    if (ParameterValueConvert.SupportsValueTableEntries(value))
                    {
                        // Each value's original text is re-parsed: GetValueSourceFromString
                        // classifies its symbolic source and may rewrite the text through ref, and
                        // that text becomes the new StringValue.
                        foreach (ParameterValue parameterValue in AllValues)
                        {
                            var originalStringValue = parameterValue.OriginalStringValue;
                            parameterValue.SymbolicValueSourceType = ParameterValueConvert.GetValueSourceFromString(ref originalStringValue);
                            parameterValue.StringValue = originalStringValue;
                        }
                    }
                }
            }
        }

        public string InfoString
        {
            get { return mInfoString; }
            set
            {
                if (mInfoString != value)
                {
                    SetProperty(mInfoString, value, delegate(string val) { mInfoString = val; });
                }
            }
        }

        public INamespace Namespace
        {
            get { return mNamespace; }
 
            set {
                var ns = value as Namespace;
                // The link stays unchanged for the same object or for a non-null INamespace that
                // is not a Namespace; null clears it.
                if (ns == mNamespace || (ns == null && value != null))
                {
                    return;
                }
                SetSingleRef<Namespace>(ref mNamespace, ns,
                    delegate(Namespace val) { mNamespace = val; });
                ExplicitNotifyPostPropChange(); 
            }
        }

        public ParameterValueDependencySet ParameterValueDependencies
        {
            get
            {
                // Created on first access and kept in the child field.
                return CreateOrGetObjectSet<ParameterValueDependencySet>(ref mParameterValueDependencies,
                    delegate { return new ParameterValueDependencySet(this); });
            }
        }

        public ParameterStruct ParentStruct
        {
            get { return LogicalParent as ParameterStruct; }
        }

        public ParameterFileSection ParentSection
        {
            get
            {
                // A struct member reaches its section through the struct.
                if (LogicalParent is ParameterStruct)
                {
                    return (LogicalParent as ParameterStruct).ParentSection;
                } else
                {
                    return LogicalParent as ParameterFileSection;
                }
            }
        }

        public ParameterDB ParameterDB
        {
            // Throws NullReferenceException when the parameter is under no section, either
            // directly or through a struct.
            get { return ParentSection.ParameterDB; }
        }

        #endregion

        #region Cloning

        public override void CopyTo(ModelObject modelObject)
        {
            var newParameter = modelObject as Parameter;
            if (newParameter == null)
            {
                return;
            }
            newParameter.InfoString = InfoString;
            newParameter.Name = Name;
            // ValueAutoType is copied before ValueType, and ValueType is read through the getter.
            // An auto-typed source therefore writes its computed best fit into the target's stored
            // type.
            newParameter.ValueAutoType = ValueAutoType;
            newParameter.ValueType = ValueType;

            // The namespace is looked up in the target's database by name and parent chain, which
            // is why ParameterDB.CopyTo copies namespaces before groups. A namespace not found
            // there leaves the target's link null.
            var ns = this.Namespace as Namespace;
            if (ns != null)
            {
                newParameter.Namespace = newParameter.ParameterDB.Namespaces.GetNamespaceByNsAndChildNsName(ns);
            }

            // Dependencies are copied last; the target's dependency set is created on access if
            // needed.
            ParameterValueDependencies.CopyTo(newParameter.ParameterValueDependencies);

        }

        #endregion

        #region IModelObjectLinkSource Members

        public void LinkedObjectDeleted(ModelObject linkDestination)
        {
            // Unlike DefaultSelector, a deleted namespace only clears the link, and the parameter
            // stays.
            if (linkDestination == mNamespace)
            {
                SetSingleRef<Namespace>(ref mNamespace, null,
                   delegate(Namespace val) { mNamespace = val; });
            }
        }

        #endregion

        #region IParameterValueContainer Members

        public IList<IParameterValueDependency> GetParameterValueListDependencies
        {
            get
            {
                var retVal = new List<IParameterValueDependency>();
                // Reads the field rather than the property, so this getter never creates the set;
                // an untouched parameter yields an empty list.
                if (mParameterValueDependencies == null)
                {
                    return retVal;
                }
                foreach (var valueDependency in mParameterValueDependencies)
                {
                    // Each call returns a new list, so callers can change it without touching the
                    // dependency set.
                    retVal.Add(valueDependency);
                }
                return retVal;
            }
        }

        #endregion

    }
}
