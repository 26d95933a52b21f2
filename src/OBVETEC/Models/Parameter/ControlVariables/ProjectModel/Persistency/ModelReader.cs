namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Persistency
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;
    using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Visitors;
    using Vector.Reusable.ModelFramework;

    #endregion

    /// <summary>
    /// Small class that reads an XML document and creates the respective variant property model.
    /// </summary>
    public class ModelReader
    {
        #region Attributes

        /// <summary>
        /// The project model
        /// </summary>
        private readonly ProjectModel mModel;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the ModelReader class.
        /// </summary>
        /// <param name="model">
        /// The model to load.
        /// </param>
        public ModelReader(ProjectModel model)
        {
            this.mModel = model;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the control variable project model.
        /// </summary>
        /// <param name="fileName">Filename of the input file</param>
        /// <returns>True if loading was successful, otherwise false</returns>
        public bool LoadControlVariableProjectModel(string fileName)
        {
            return this.LoadFromFile(fileName);
        }

        /// <summary>
        /// Load the database from an XML file
        /// </summary>
        /// <param name="fileName">Name of the file to load.</param>
        public bool LoadFromFile(string fileName)
        {
            try
            {
                bool ret;

                using (StreamReader reader = new StreamReader(fileName, Encoding.UTF8))
                {
                    ret = LoadFromDocument(this.mModel, reader);
                }

                if (ret)
                {
                    NotifyModelLoaded(this.mModel);
                }

                return ret;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Load the database from a string
        /// </summary>
        /// <param name="content">String representation of the model.</param>
        /// <returns>True if successful otherwise false</returns>
        public bool LoadFromString(string content)
        {
            try
            {
                bool ret;

                using (StringReader reader = new StringReader(content))
                {
                    ret = LoadFromDocument(this.mModel, reader);
                }

                if (ret)
                {
                    NotifyModelLoaded(this.mModel);
                }

                return ret;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The order matters here. The full update is forced first, then the changes made by
        /// loading are cleared from the dirty flag, and listeners are told the model was loaded
        /// only at the end, when it is already consistent and clean.
        /// </summary>
        private static void NotifyModelLoaded(Model model)
        {
            model.NotifyForceFullUpdate();
            model.ResetDirtyFlag();
            model.TriggerNotifyModelLoaded();
        }

        /// <summary>
        /// Load the database from a XmlDocument
        /// </summary>
        /// <param name="model">the project data base</param>
        /// <param name="tr">the text reader</param>
        private static bool LoadFromDocument(ProjectModel model, TextReader tr)
        {
            // Updates are suspended before parsing so the many individual additions during reading
            // do not each raise change notifications. A full update is forced once the loader is
            // idle again.
            model.StopUpdatesAndForceFullUpdateOnNextIdle();

            // DTDs are parsed but no resolver is set, so external entities and DTDs are never
            // fetched. The cap of 10,000,000 characters bounds how far internal entity expansion
            // can grow the document.
            XmlReaderSettings settings = new XmlReaderSettings
                                             {
                                                 DtdProcessing = DtdProcessing.Parse,
                                                 XmlResolver = null,
                                                 MaxCharactersFromEntities = 10000000,
                                                 IgnoreWhitespace = true
                                             };

            XDocument doc;
            using (XmlReader reader = XmlReader.Create(tr, settings))
            {
                doc = XDocument.Load(reader);
            }

            XElement parent = doc.Element("ProjectVariantPropertyModel");
            
            if (parent == null)
            {
                return false;
            }
            
            // If reading fails after this point, the method returns false with the model possibly
            // half-filled. NotifyModelLoaded is then not called, so the dirty flag is not reset.
            model.StopUpdatesUntilNextFullUpdate();
            if (!ReadProjectVariantPropertyModel(model, parent))
            {
                return false;
            }

            // Cross-references are resolved after the whole file has been read, because the
            // visitor needs every referenced object to already exist.
            ModelVisitor v = new ModelVisitor
                                 {
                                     ResolveReferences = true 
                                 };
            v.VisitProjectModel(model);

            return true;
        }
    
        /// <summary>
        /// Read the project variant property model.
        /// </summary>
        /// <param name="item">The data item</param>
        /// <param name="parent">The XML parent item</param>
        private static bool ReadProjectVariantPropertyModel(ProjectModel item, XElement parent)
        {
            if (item == null)
            {
                return false;
            }
            
            XElement field = parent.Element("FileFormatVersion");
            if (field == null)
            {
                return false;
            }
            
            // The version must be an integer. A non-numeric value rejects the whole file, even
            // though the version is only used to choose the dependency format.
            int version;
            if (!int.TryParse(field.Value, out version))
            {
                return false;
            }

            XElement xmlField = parent.Element("ProjectVariantProperties");
            if (xmlField == null)
            {
                return false;
            }

            // The control variable container is created only if absent. Loading into a model that
            // already holds variables appends to them rather than replacing them.
            if (item.ProjectControlVariables == null)
            {
                item.CreateProjectControlVariables();
            }

            if (!ReadProjectVariantProperties(item.ProjectControlVariables, xmlField, version))
            {
                return false;
            }
            if (!ReadProjectModifiableParameters(item.ProjectControlVariables, xmlField))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Read the ProjectControlVariables.
        /// </summary>
        /// <param name="item">The data item</param>
        /// <param name="parent">The XML parent item</param>
        /// <param name="version">Version of the file</param>
        private static bool ReadProjectVariantProperties(ProjectControlVariables item, XElement parent, int version)
        {
            if (item == null)
            {
                return false;
            }

            XElement field = parent.Element("VariantProperties");
            // A missing VariantProperties element is not an error, and the project simply has no
            // variables.
            if (field != null)
            {
                ReadVariantProperties(item, field, version);
            }

            return true;
        }
        
        /// <summary>
        /// Read the modifiable parameters.
        /// </summary>
        /// <param name="item">The data item</param>
        /// <param name="parent">The XML parent item</param>
        private static bool ReadProjectModifiableParameters(ProjectControlVariables item, XElement parent)
        {
            if (item == null)
            {
                return false;
            }

            XElement mfield = parent.Element("ModifiableParameters");
            // A missing ModifiableParameters element is not an error either.
            if (mfield != null)
            {
                ReadModifiableParameters(item, mfield);
            }

            return true;
        }
        
        /// <summary>
        /// Read the modifiable parameters.
        /// </summary>
        /// <param name="item">The data item</param>
        /// <param name="xmlCollection">The XML parent item</param>
        private static void ReadModifiableParameters(ProjectControlVariables item, XElement xmlCollection)
        {
            foreach (XElement xmlItem in xmlCollection.Elements("Parameter"))
            {
                // The factory is given the container, so each parameter reference is presumably
                // attached to it. The result of the two reads is not checked, and an entry without
                // a name is still kept.
                var newItem = ModelObjectFactory.CreateParameterRef(item);
                xmlItem.ReadElement("FullyQualifiedName", (string s) => newItem.FullyQualifiedName = s);
                xmlItem.ReadElement("Modifiable", (bool s) => newItem.Modifiable = s);
            }
        }

        /// <summary>
        /// Read the ProjectControlVariables.
        /// </summary>
        /// <param name="item">The data item</param>
        /// <param name="xmlCollection">The XML parent item</param>
        /// <param name="version">The version</param>
        private static void ReadVariantProperties(ProjectControlVariables item, XElement xmlCollection, int version)
        {
            Dictionary<ModelObjectSet<ControlVariableValue>, IList<string>> dicModelObjectSet2References = new Dictionary<ModelObjectSet<ControlVariableValue>, IList<string>>();
            Dictionary<string, ControlVariableValue> dicGuid2ModelItem = new Dictionary<string, ControlVariableValue>();

            foreach (XElement xmlItem in xmlCollection.Elements("VariantProperty"))
            {
                string name = xmlItem.ReadValue("Name");
                ControlVariable newItem = ModelObjectFactory.CreateVariantProperty(item, name);
                
                // for being future compatible, these are optional.
                if (xmlItem.Element("Namespace") != null)
                {
                    xmlItem.ReadElement("Namespace", (string s) => newItem.Namespace = s);
                }

                if (xmlItem.Element("Tag") != null)
                {
                    xmlItem.ReadElement("Tag", (string s) => newItem.Tag = s);
                }
                                
                xmlItem.ReadElement("Info", (string s) => newItem.Info = s);
                xmlItem.ReadEnumElement<EnumControlVariableValueType>("ValueType", s => newItem.ValueType = s);
                xmlItem.ReadElement("Modifiable", (bool s) => newItem.Modifiable = s);
                xmlItem.ReadElement("TUStartValueRef", (string s) => newItem.TUStartValueRef = s);

                // Predefined values are read before Min, Max and the possible values because they
                // register their GUIDs and dependency references for the resolution passes after
                // the loop.
                ReadPreDefinedValues(newItem, xmlItem, version, dicModelObjectSet2References, dicGuid2ModelItem);
                // Min and Max are created only when their element exists, so an absent bound stays
                // unset rather than becoming zero.
                ReadSingleValue(xmlItem, "Min", newItem.CreateMin);
                ReadSingleValue(xmlItem, "Max", newItem.CreateMax);
                ReadPossibleValues(newItem, xmlItem);
                ReadValueTable(newItem, xmlItem);
            }

            // Start value references are resolved only after every variant property has been read,
            // because a reference may point to a predefined value of a property that appears later
            // in the file. A reference with no matching GUID is skipped silently and leaves
            // TUStartValue unset.
            foreach (ControlVariable newItem in item.ControlVariables)
            {
                if (!string.IsNullOrEmpty(newItem.TUStartValueRef))
                {
                    ControlVariableValue variantPropertyValue;
                    if (dicGuid2ModelItem.TryGetValue(newItem.TUStartValueRef, out variantPropertyValue))
                    {
                        if (variantPropertyValue != null)
                        {
                            newItem.TUStartValue = variantPropertyValue;
                        }
                    }
                }
            }

            // the dependencies are linked afterwards because otherwise the references cannot be resolved.
            foreach (var v in dicModelObjectSet2References)
            {
                foreach (string s in v.Value)
                {
                    ControlVariableValue variantPropertyValue;
                    if (dicGuid2ModelItem.TryGetValue(s, out variantPropertyValue))
                    {
                        if (variantPropertyValue != null)
                        {
                            v.Key.AddLink(variantPropertyValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read the PossibleValues.
        /// </summary>
        /// <param name="item">The data item</param>
        /// <param name="parent">The XML parent item</param>
        private static void ReadPossibleValues(ControlVariable item, XElement parent)
        {
            XElement xmlCollection = parent.Element("PossibleValues");
            if (xmlCollection != null)
            {
                ReadSingleValueSet(xmlCollection, "PossibleValue", item.PossibleValues.CreateAndAdd);
            }
        }

        /// <summary>
        /// Read the PreDefinedValues.
        /// </summary>
        /// <param name="item">The data item</param>
        /// <param name="parent">The XML parent item</param>
        /// <param name="version">The version</param>
        /// <param name="dicModelObjectSet2References">onto which PredefinedValues the Dependencies should be added</param>
        /// <param name="dicGuid2ModelItem">GUID to use for dependency resolution</param>
        private static void ReadPreDefinedValues(ControlVariable item, XElement parent, int version, IDictionary<ModelObjectSet<ControlVariableValue>, IList<string>> dicModelObjectSet2References, IDictionary<string, ControlVariableValue> dicGuid2ModelItem)
        {
            XElement xmlCollection = parent.Element("PreDefinedValues");
            if (xmlCollection != null)
            {
                ReadControlVariableValueSet(xmlCollection, "PreDefinedValue", item.PreDefinedValues.CreateAndAdd, 
                    version, dicModelObjectSet2References, dicGuid2ModelItem);
            }
        }

        /// <summary>
        /// Read the SingleValueSet.
        /// </summary>
        /// <param name="xmlCollection">The XML parent item</param>
        /// <param name="name">The values name</param>
        /// <param name="createValue">creates a new value.</param>
        private static void ReadSingleValueSet(XElement xmlCollection, string name, Func<SingleValue> createValue)
        {
            foreach (XElement xmlItem in xmlCollection.Elements(name))
            {
                ReadSingleValueInternal(xmlItem, createValue);
            }
        }

        /// <summary>
        /// Read the SingleValue.
        /// </summary>
        /// <param name="parent">The XML parent item</param>
        /// <param name="name">The values name</param>
        /// <param name="createValue">creates a new value.</param>
        private static void ReadSingleValue(XElement parent, string name, Func<SingleValue> createValue)
        {
            XElement xmlItem = parent.Element(name);
            
            ReadSingleValueInternal(xmlItem, createValue);
        }

        /// <summary>
        /// Read the SingleValue.
        /// </summary>
        /// <param name="xmlItem">The XML parent item</param>
        /// <param name="createValue">creates a new value.</param>
        private static void ReadSingleValueInternal(XElement xmlItem, Func<SingleValue> createValue)
        {
            if (xmlItem == null)
            {
                return;
            }

            // The value is created before any field is read, so an element with none of the known
            // children still adds an empty value to the collection.
            SingleValue value = createValue();
            xmlItem.ReadElement("IntegerValue", (int s) => value.IntegerValue = s);
            xmlItem.ReadDoubleElement("DoubleValue", s => value.DoubleValue = s);
            xmlItem.ReadElement("StringValue", (string s) => value.StringValue = s);
            // For being future compatible, these are optional
            xmlItem.ReadElement("IsHexValue", (bool s) => value.IsHexValue = s);
            xmlItem.ReadElement("IsRawValue", (bool s) => value.IsRawValue = s);
        }

        /// <summary>
        /// Read the ControlVariableValue.
        /// </summary>
        /// <param name="xmlCollection">The XML parent item</param>
        /// <param name="name">The values name</param>
        /// <param name="createValue">creates a new value.</param>
        /// <param name="version">The version</param>
        /// <param name="dicModelObjectSet2References">onto which ModelObjectSet the Dependencies should be added</param>
        /// <param name="dicGuid2ModelItem">GUID to use for dependency resolution</param>
        private static void ReadControlVariableValueSet(XContainer xmlCollection, string name, Func<ControlVariableValue> createValue, int version, 
            IDictionary<ModelObjectSet<ControlVariableValue>, IList<string>> dicModelObjectSet2References,
            IDictionary<string, ControlVariableValue> dicGuid2ModelItem)
        {
            foreach (XElement xmlItem in xmlCollection.Elements(name))
            {
                ReadControlVariableValueInternal(xmlItem, createValue, version, dicModelObjectSet2References, dicGuid2ModelItem);
            }
        }

        /// <summary>
        /// Read the ControlVariableValue.
        /// </summary>
        /// <param name="xmlItem">The XML parent item</param>
        /// <param name="createValue">creates a new value.</param>
        /// <param name="version">The version</param>
        /// <param name="dicModelObjectSet2References">onto which ModelObjectSet the Dependencies should be added</param>
        /// <param name="dicGuid2ModelItem">GUID to use for dependency resolution</param>
        private static void ReadControlVariableValueInternal(XElement xmlItem, Func<ControlVariableValue> createValue, int version, 
            IDictionary<ModelObjectSet<ControlVariableValue>, IList<string>> dicModelObjectSet2References,
            IDictionary<string, ControlVariableValue> dicGuid2ModelItem)
        {
            if (xmlItem == null)
            {
                return;
            }

            ControlVariableValue value = createValue();
            xmlItem.ReadElement("PersistencyGuid", (string s) => value.PersistencyGuid = s);
            xmlItem.ReadElement("IntegerValue", (int s) => value.IntegerValue = s);
            xmlItem.ReadDoubleElement("DoubleValue", s => value.DoubleValue = s);
            xmlItem.ReadElement("StringValue", (string s) => value.StringValue = s);
            // The value is registered under its GUID before its dependency references are
            // collected, so references from any value can be resolved to it later. A duplicate
            // GUID overwrites the earlier entry, and the last value read wins. A missing
            // PersistencyGuid element leaves the GUID as whatever the created value already holds.
            dicGuid2ModelItem[value.PersistencyGuid] = value;

            // An empty DataValue element gives an empty list; a value without the element keeps a
            // null DataValue.
            xmlItem.RunOnElement("DataValue", x => value.DataValue = new List<byte>());
            xmlItem.RunOnElements("DataValue", "Data", 
                x =>
                    {
                        // Bytes that do not parse are skipped.
                        if (value.DataValue == null)
                        {
                            value.DataValue = new List<byte>();
                        }

                        x.TryParse((byte s) => value.DataValue.Add(s));
                    }
                );

            if (version >= 3)
            {
                // From file format version 3 on, the DependentOnValues and ImplyingValues elements
                // are read into the sets of the same name. Older files go to the v2 reader, which
                // swaps the two sets, so the version number decides the direction of every
                // dependency.
                ReadControlVariableValueInternalv3(xmlItem, value, dicModelObjectSet2References);
            }
            else
            {
                ReadControlVariableValueInternalv2(xmlItem, value, dicModelObjectSet2References);
            }
            
            // parameter file dependencies
            xmlItem.RunOnElements("ParameterFileDependencies", "ParameterFileDependency", 
                x =>
                    {
                        // Each dependency is created from the value it belongs to, so it is
                        // attached by the factory. Only its key is read from the file.
                        var newItem = ModelObjectFactory.CreateParameterFileDependency(value);
                        x.ReadElement("ParameterFileKey", (string s) => newItem.ParameterFileKey = s);
                    }
            );
            
            // For being future compatible, these are optional
            xmlItem.ReadElement("IsHexValue", (bool s) => value.IsHexValue = s);
            xmlItem.ReadElement("IsRawValue", (bool s) => value.IsRawValue = s);
        }

        /// <summary>
        /// Read the ControlVariableValue.
        /// </summary>
        /// <param name="xmlItem">The XML parent item</param>
        /// <param name="value">ControlVariableValue to read into.</param>
        /// <param name="dicModelObjectSet2References">onto which ModelObjectSet the Dependencies should be added</param>
        private static void ReadControlVariableValueInternalv2(XElement xmlItem, ControlVariableValue value, IDictionary<ModelObjectSet<ControlVariableValue>, IList<string>> dicModelObjectSet2References)
        {
            if (xmlItem == null)
            {
                return;
            }

            // still read the old formats
            xmlItem.RunOnElements("ImplyingValues", "VariantPropertyValueRef",
                x =>
                {
                    if (!dicModelObjectSet2References.ContainsKey(value.DependentOnValues))
                    {
                        dicModelObjectSet2References[value.DependentOnValues] = new List<string>();
                    }

                    dicModelObjectSet2References[value.DependentOnValues].Add(x.Value);
                }
            );

            // still read the old formats
            xmlItem.RunOnElements("DependentOnValues", "VariantPropertyValueRef",
                x =>
                    {
                        if (!dicModelObjectSet2References.ContainsKey(value.ImplyingValues))
                        {
                            dicModelObjectSet2References[value.ImplyingValues] = new List<string>();
                        }

                        dicModelObjectSet2References[value.ImplyingValues].Add(x.Value);
                    }
            );
        }

        /// <summary>
        /// Read the ControlVariableValue.
        /// </summary>
        /// <param name="xmlItem">The XML parent item</param>
        /// <param name="value">ControlVariableValue to read into.</param>
        /// <param name="dicModelObjectSet2References">onto which ModelObjectSet the Dependencies should be added</param>
        private static void ReadControlVariableValueInternalv3(XElement xmlItem, ControlVariableValue value, IDictionary<ModelObjectSet<ControlVariableValue>, IList<string>> dicModelObjectSet2References)
        {
            if (xmlItem == null)
            {
                return;
            }

            xmlItem.RunOnElements("DependentOnValues", "VariantPropertyValueRef",
                x =>
                    {
                        if (!dicModelObjectSet2References.ContainsKey(value.DependentOnValues))
                        {
                            dicModelObjectSet2References[value.DependentOnValues] = new List<string>();
                        }

                        dicModelObjectSet2References[value.DependentOnValues].Add(x.Value);
                    }
            );

            xmlItem.RunOnElements("ImplyingValues", "VariantPropertyValueRef",
                x =>
                    {
                        if (!dicModelObjectSet2References.ContainsKey(value.ImplyingValues))
                        {
                            dicModelObjectSet2References[value.ImplyingValues] = new List<string>();
                        }

                        dicModelObjectSet2References[value.ImplyingValues].Add(x.Value);
                    }
            );
        }

        /// <summary>
        /// Read the ValueTable.
        /// </summary>
        /// <param name="item">The data item</param>
        /// <param name="parent">The XML parent item</param>
        private static void ReadValueTable(ControlVariable item, XElement parent)
        {
            XElement xmlField = parent.Element("ValueTable");
            if (xmlField == null)
            {
                return;
            }
            
            // The table is created as soon as the element exists, even with no entries. An empty
            // ValueTable element therefore still yields a table, unlike a missing one.
            ValueTable field = item.CreateValueTable();
            xmlField.ReadElement("RestrictValuesToValueTable", (bool s) => field.RestrictValuesToValueTable = s);

            ReadValueTableEntries(field, xmlField);
        }

        /// <summary>
        /// Read the ValueTableEntries.
        /// </summary>
        /// <param name="item">The data item</param>
        /// <param name="parent">The XML parent item</param>
        private static void ReadValueTableEntries(ValueTable item, XElement parent)
        {
            XElement xmlCollection = parent.Element("ValueTableEntries");
            if (xmlCollection == null)
            {
                return;
            }

            foreach (XElement xmlItem in xmlCollection.Elements("ValueTableEntry"))
            {
                // Entries are added in document order, and duplicate values or texts are kept as
                // they are.
                ValueTableEntry newItem = item.Entries.CreateAndAdd();
                xmlItem.ReadElement("IntValue", (int s) => newItem.Value = s);
                xmlItem.ReadElement("StrValue", (string s) => newItem.Text = s);
                xmlItem.ReadElement("IsHexValue", (bool s) => newItem.IsHexValue = s);
            }
        }
        #endregion
    }
}
