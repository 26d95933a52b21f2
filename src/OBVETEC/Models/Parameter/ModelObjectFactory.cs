using System;
using Vector.OBVETEC.Models.Parameter.Entities;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter
{
    /// <summary>
    /// Fabric for the entity object data model
    /// </summary>
    public static class ModelObjectFactory
    {
        /// <summary>
        /// Dublicates the given Section at a given index and adds it to the given parent object
        /// </summary>
        /// <returns>The recreated parameterfile section</returns>
        public static ParameterFileSection CreateCopyOfSection(
            ParameterGroup parent, ParameterFileSection source, int index = -1)
        {
            // A null argument makes this return null without adding anything to the parent.
            if (parent == null || source == null)
            {
                return null;
            }

            ParameterFileSection section = null;
            // An Unspec section, or a type with no case here, returns null and nothing is added to
            // the parent.
            switch (source.ParameterType)
            {
                case EnumParameterType.Scalar:
                    section = CreateScalarParameterFileSection(parent, source.IsMultiRecord, index);
                    // The copy runs after the section is already in the parent, so the parent
                    // holds the partly filled section while the copy is running.
                    source.CopyTo(section);
                    break;
                case EnumParameterType.List:
                    section = CreateScalarListParameterFileSection(parent, source.IsMultiRecord, index);
                    source.CopyTo(section);
                    break;
                case EnumParameterType.Set:
                    section = CreateStructParameterFileSection(parent, source.IsMultiRecord, index);
                    source.CopyTo(section);
                    break;
                case EnumParameterType.SetList:
                    section = CreateStructListParameterFileSection(parent, source.IsMultiRecord, index);
                    source.CopyTo(section);
                    break;
                case EnumParameterType.Unspec:
                    break;
            }
            return section;
        }

        /// <summary>
        /// Creates a new element of EntityType ControlVariableRef in the ParameterDB-Object
        /// </summary>
        /// <param name="parent">the parent ParameterDB object, in which to create a new ControlVariableRef object</param>
        /// <returns>a new ControlVariableRef entity object </returns>
        public static ControlVariableRef CreateControlVariable(ParameterDB parent)
        {
            return parent.ControlVariableRefs.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType Namespace in the ParameterDB-Object
        /// </summary>
        /// <param name="parent">the parent ParameterDB object, in which to create a new Namespace object</param>
        /// <returns>a new Namespace entity object </returns>
        public static Namespace CreateNamespace(ParameterDB parent)
        {
            return parent.Namespaces.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType Namespace in the Namespace-Object
        /// </summary>
        /// <param name="parent">the parent Namespace object, in which to create a new Namespace object</param>
        /// <returns>a new Namespace entity object </returns>
        public static Namespace CreateNamespace(Namespace parent)
        {
            return parent.ChildNamespaces.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType ParameterGroup in the ParameterDB-Object
        /// </summary>
        /// <param name="parent">the parent ParameterDB object, in which to create a new ParameterGroup object</param>
        /// <param name="index">the index of the ParameterGroup are to be created in the ParameterGroupList set of the ParameterDB; 
        /// if the index is -1 it is attached to the end of the list (default = -1)</param>
        /// <returns>a new ParameterGroup entity object </returns>
        public static ParameterGroup CreateGroup(ParameterDB parent, int index = -1)
        {
            // Only -1 means append; any other index, including other negative values, goes to the
            // indexed overload.
            if (index != -1)
            {
                return parent.ParameterGroups.CreateAndAdd<ParameterGroup>(index);
            }
            return parent.ParameterGroups.CreateAndAdd<ParameterGroup>();
        }

        /// <summary>
        /// Creates a new element of EntityType ScalarParameterFileSection in the ParameterGroup-Object
        /// </summary>
        /// <param name="parent">the parent ParameterFileSection object, in which to create a new ScalarParameterFileSection object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a ScalarParameterFileSection object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <param name="isMultiRecord">flag if the new file section should be a multirecord; default value is false</param>
        /// <returns>a new ScalarParameterFileSection entity object </returns>
        public static ScalarParameterFileSection CreateScalarParameterFileSection(
            ParameterGroup parent, bool isMultiRecord = false, int index = -1)
        {
            if (index != -1)
            {
                // IsMultiRecord is set through the creation callback, so it is in place as the
                // section is added.
                return parent.ParameterFileSections.CreateAndAdd<ScalarParameterFileSection>(index,
                    section => section.IsMultiRecord = isMultiRecord);
            }
            return parent.ParameterFileSections.CreateAndAdd<ScalarParameterFileSection>(
                section => section.IsMultiRecord = isMultiRecord);
        }

        /// <summary>
        /// Creates a new element of EntityType ScalarListParameterFileSection in the ParameterGroup-Object
        /// </summary>
        /// <param name="parent">the parent ParameterFileSection object, in which to create a new ScalarListParameterFileSection object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a ScalarListParameterFileSection object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <param name="isMultiRecord">flag if the new file section should be a multirecord</param>
        /// <returns>a new ScalarListParameterFileSection entity object </returns>
        public static ScalarListParameterFileSection CreateScalarListParameterFileSection(
            ParameterGroup parent, bool isMultiRecord, int index = -1)
        {
            if (index != -1)
            {
                return parent.ParameterFileSections.CreateAndAdd<ScalarListParameterFileSection>(index,
                    section => section.IsMultiRecord = isMultiRecord);
            }
            return parent.ParameterFileSections.CreateAndAdd<ScalarListParameterFileSection>(
                section => section.IsMultiRecord = isMultiRecord);
        }

        /// <summary>
        /// Creates a new element of EntityType StructParameterFileSection in the ParameterGroup-Object
        /// </summary>
        /// <param name="parent">the parent ParameterGroup object, in which to create a new StructParameterFileSection object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a StructParameterFileSection object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <param name="isMultiRecord">flag if the new file section should be a multirecord</param>
        /// <returns>a new StructParameterFileSection entity object</returns>
        public static StructParameterFileSection CreateStructParameterFileSection(
            ParameterGroup parent, bool isMultiRecord, int index = -1)
        {
            if (index != -1)
            {
                return parent.ParameterFileSections.CreateAndAdd<StructParameterFileSection>(index,
                    section => section.IsMultiRecord = isMultiRecord);
            }
            return parent.ParameterFileSections.CreateAndAdd<StructParameterFileSection>(
                section => section.IsMultiRecord = isMultiRecord);
        }

        /// <summary>
        /// Creates a new element of EntityType StructListParameterFileSection in the ParameterGroup-Object
        /// </summary>
        /// <param name="parent">the parent ParameterFileSection object, in which to create a new StructListParameterFileSection object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a StructListParameterFileSection object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <param name="isMultiRecord">flag if the new file section should be a multirecord</param>
        /// <returns>a new StructListParameterFileSection entity object </returns>
        public static StructListParameterFileSection CreateStructListParameterFileSection(
            ParameterGroup parent, bool isMultiRecord, int index = -1)
        {
            if (index != -1)
            {
                return parent.ParameterFileSections.CreateAndAdd<StructListParameterFileSection>(index,
                    section => section.IsMultiRecord = isMultiRecord);
            }
            return parent.ParameterFileSections.CreateAndAdd<StructListParameterFileSection>(
                section => section.IsMultiRecord = isMultiRecord);
        }

        /// <summary>
        /// Creates a new element of EntityType Parameter in the ScalarParameterFileSection-Object
        /// </summary>
        /// <param name="parent">the parent ScalarParameterFileSection object, in which to create a new Parameter object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a Parameter object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <returns></returns>
        public static Entities.Parameter CreateParameter(
            ScalarParameterFileSection parent, int index = -1)
        {
            return index != -1
                ? parent.Parameters.CreateAndAdd(index)
                : parent.Parameters.CreateAndAdd();
        }
        
        // overload for clone and paste operation
        public static Entities.Parameter CreateParameterAsCopy( 
            ScalarParameterFileSection parent, Entities.Parameter modelObject)
        {
            // CopyTo runs as the creation callback, so the new parameter holds the source's values
            // from the moment it is added.
            return parent.Parameters.CreateAndAdd<Entities.Parameter>(modelObject.CopyTo);
        }

        // overload for clone and paste operation
        public static ParameterList CreateParameterAsCopy( 
            ScalarListParameterFileSection parent, ParameterList modelObject)
        {
            return parent.ParameterLists.CreateAndAdd<ParameterList>(modelObject.CopyTo);
        }

        // overload for clone and paste operation
        public static ParameterStruct CreateParameterAsCopy( 
            StructParameterFileSection parent, ParameterStruct modelObject)
        {
            // The set here is named ParameterStruct, in the singular, although it is a collection
            // of structs.
            return parent.ParameterStruct.CreateAndAdd<ParameterStruct>(modelObject.CopyTo);
        }

        // overload for clone and paste operation
        public static ParameterStructList CreateParameterAsCopy( 
            StructListParameterFileSection parent, ParameterStructList modelObject)
        {
            return parent.ParameterStructList.CreateAndAdd<ParameterStructList>(modelObject.CopyTo);
        }

        /// <summary>
        /// Creates a new element of EntityType Parameter in the ParameterStruct-Object
        /// </summary>
        /// <param name="parent">the parent ParameterStruct object, in which to create a new Parameter object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a Parameter object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <returns></returns>
        public static Entities.Parameter CreateParameter(
            ParameterStruct parent, int index = -1)
        {
            return index != -1
                ? parent.Parameters.CreateAndAdd(index)
                : parent.Parameters.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType ParameterList in the ScalarListParameterFileSection-Object
        /// </summary>
        /// <param name="parent">the parent ScalarListParameterFileSection object, in which to create a new ParameterList object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a ParameterList object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <returns></returns>
        public static ParameterList CreateParameterList(
            ScalarListParameterFileSection parent, int index = -1)
        {
            return index != -1
                ? parent.ParameterLists.CreateAndAdd(index)
                : parent.ParameterLists.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType ParameterList in the ParameterStructList-Object
        /// </summary>
        /// <param name="parent">the parent ParameterStructList object, in which to create a new ParameterList object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a ParameterList object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <returns></returns>
        public static ParameterList CreateParameterList(
            ParameterStructList parent, int index = -1)
        {
            return index != -1
                ? parent.ParameterLists.CreateAndAdd(index)
                : parent.ParameterLists.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType ParameterStructList in the StructListParameterFileSection-Object
        /// </summary>
        /// <param name="parent">the parent StructListParameterFileSection object, in which to create a new paramter ParameterStructList object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a ParameterStructList object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <returns></returns>
        public static ParameterStructList CreateParameterStructList(
            StructListParameterFileSection parent, int index = -1)
        {
            return index != -1
                ? parent.ParameterStructList.CreateAndAdd(index)
                : parent.ParameterStructList.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType ParameterStruct in the StructParameterFileSection-Object
        /// </summary>
        /// <param name="parent">the parent StructParameterFileSection object, in which to create a new parameter ParameterStruct object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a ParameterStruct object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <returns></returns>
        public static ParameterStruct CreateParameterStruct(
            StructParameterFileSection parent, int index = -1)
        {
            return index != -1
                ? parent.ParameterStruct.CreateAndAdd(index)
                : parent.ParameterStruct.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType ParameterValue in the ParameterValueDependency-Object
        /// </summary>
        /// <param name="parent">the parent ParameterValueDependency object, in which to create a new ParameterValue object</param>
        /// <returns></returns>
        public static ParameterValue CreateParameterValue(
            ParameterValueDependency parent)
        {
            // There is no index here, because the dependency creates its single value itself.
            return parent.CreateParameterValue();
        }

        /// <summary>
        /// Creates a new element of EntityType ParameterValue in the ParameterValueListDependency-Object
        /// </summary>
        /// <param name="parent">the parent ParameterValueListDependency object, in which to create a new ParameterValue object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a ParameterValue object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <returns></returns>
        public static ParameterValue CreateParameterValue(
            ParameterValueListDependency parent, int index = -1)
        {
            return index != -1
                ? parent.Values.CreateAndAdd(index)
                : parent.Values.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType ParameterValueDependency in the Parameter-Object
        /// </summary>
        /// <param name="parent">the parent Parameter object, in which to create a new ParameterValueDependency object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a ParameterValueDependency object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <returns></returns>
        public static ParameterValueDependency CreateParameterValueDependency(
            Entities.Parameter parent, int index = -1)
        {
            return index != -1
                ? parent.ParameterValueDependencies.CreateAndAdd(index)
                : parent.ParameterValueDependencies.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType ParameterValueListDependency in the ParameterList-Object
        /// </summary>
        /// <param name="parent">the parent ParameterList object, in which to create a new ParameterValueListDependency object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a ParameterValueListDependency object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <returns></returns>
        public static ParameterValueListDependency CreateParameterValueListDependency(
            ParameterList parent, int index = -1)
        {
            return index != -1
                ? parent.ParameterValueListDependencies.CreateAndAdd(index)
                : parent.ParameterValueListDependencies.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType DefaultSelector in the ParameterFileSection-Object
        /// </summary>
        /// <param name="parent">the parent ParameterFileSection object, in which to create a new DefaultSelector object</param>
        /// <returns></returns>
        public static DefaultSelector CreateDefaultSelector(
            ParameterFileSection parent)
        {
            return parent.CreateDefaultSelector();
        }

        // overload to support clone & paste operations
        public static DefaultSelector CreateDefaultSelectorAsCopy(
            ParameterFileSection parent, DefaultSelector modelObject)
        {
            // A null source gives null and adds no default selector to the parent.
            DefaultSelector defaultSelector = null;
            if (modelObject != null)
            {
                defaultSelector = CreateDefaultSelector(parent);
                modelObject.CopyTo(defaultSelector);
            }
            return defaultSelector;
        }

        /// <summary>
        /// Creates a new element of EntityType Selector in the ParameterFileSection-Object
        /// </summary>
        /// <param name="parent">the parent ParameterFileSection object, in which to create a new Selector object</param>
        /// <param name="index">(default = -1); the index of the parent set where to create a Selector object and insert it
        /// into the parent object. if index = -1 it is attached tothe end ofthe set</param>
        /// <returns></returns>
        public static Selector CreateSelector(
            ParameterFileSection parent, int index = -1)
        {
            return index != -1
                ? parent.Selectors.CreateAndAdd(index)
                : parent.Selectors.CreateAndAdd();
        }

        /// <summary>
        /// Creates a new element of EntityType Selector in the ParameterFileSection-Object as a copy of Selector-Object
        /// </summary>
        /// <param name="parent">the parent ParameterFileSection object, in which to create a new Selector object</param>
        /// <param name="modelObject">the Element from which the new object is created as copy</param>
        /// <returns></returns>
        public static Selector CreateSelectorAsCopy(
            ParameterFileSection parent, Selector modelObject)
        {
            // A null modelObject throws at this line, because its CopyTo method group is evaluated
            // before the call.
            return parent.Selectors.CreateAndAdd<Selector>(modelObject.CopyTo);
        }
    }
}
