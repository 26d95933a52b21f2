/*
 * Serializes a ProjectModel into XML, either to a file or to a string. Both public paths call
 * WriteToDocument, which builds an XDocument rooted at ProjectVariantPropertyModel and walks the
 * model from the top down: ProjectControlVariables, then each control variable with its
 * predefined, min, max and possible values and its value table, then the modifiable parameter
 * references. Each Write helper appends child elements to the element it is given, so the element
 * order in the output follows the call order. Failures are not raised as exceptions: the file path
 * returns false and the string path returns an empty string.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Persistency
{
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;
    using Vector.Reusable.ModelFramework;

    public class ModelWriter
    {
        /// <summary>
        /// Model to serialize; it is read again on every write call, so later changes to it show up
        /// in the next output.
        /// </summary>
        private readonly ProjectModel mModel;

        public ModelWriter(ProjectModel model)
        {
            this.mModel = model;
        }

        // Control Variable Projekt Model
        public bool WriteControlVariableProjectModel(string fileName)
        {
            return WriteToFile(fileName);
        }

        /// <summary>
        /// Returns true only when the document was built and written and the writer was disposed
        /// without error. Any exception, including one raised while opening the file or flushing on
        /// dispose, is swallowed and yields false.
        /// </summary>
        public bool WriteToFile(string fileName)
        {
            // Indented UTF-8 output; Encoding.UTF8 also writes a byte order mark at the start of
            // the file.
            var settings = new XmlWriterSettings
                               {
                                   Indent = true, 
                                   CloseOutput = true, 
                                   Encoding = Encoding.UTF8
                               };

            try
            {
                // The document is built before the file is opened, so a failure leaves the old file
                // as it was. CloseOutput makes disposing the writer also close the file stream the
                // writer opened itself.
                var document = WriteToDocument(this.mModel);
                using (var writer = XmlWriter.Create(fileName, settings))
                {
                    document.WriteTo(writer);

                    // Returning inside the using block still runs Dispose first, so an error while
                    // the writer flushes and closes reaches the catch below and the method reports
                    // false.
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        public string WriteControlVariableProjectModelToString()
        {
            return WriteToString();
        }

        /// <summary>
        /// Serializes the same document as WriteToFile but returns its text; XDocument.ToString
        /// emits indented XML without the XML declaration. A successful result always contains at
        /// least the root element, so an empty string means the build failed.
        /// </summary>
        public string WriteToString()
        {
            try
            {
                XDocument document = WriteToDocument(this.mModel);
                return document.ToString();
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the whole tree in memory. FileFormatVersion is added before
        /// ProjectVariantProperties, so it is always the root's first child, and it carries
        /// ProjectModel.CURRENT_VERSION (3).
        /// </summary>
        private static XDocument WriteToDocument(ProjectModel model)
        {
            var document = new XDocument();

            var root = new XElement(XName.Get("ProjectVariantPropertyModel"));
            root.AddElement("FileFormatVersion", ProjectModel.CURRENT_VERSION);
            document.Add(root);

            WriteProjectVariantPropertyModel(model, root);
            return document;
        }

        private static void WriteProjectVariantPropertyModel(ProjectModel item, XElement parent)
        {
            var projectVariantPropertyModel = new XElement(XName.Get("ProjectVariantProperties"));
            parent.Add(projectVariantPropertyModel);

            WriteProjectVariantProperties(item.ProjectControlVariables, projectVariantPropertyModel);
        }

        private static void WriteProjectVariantProperties(ProjectControlVariables item, XElement parent)
        {
            // A model without ProjectControlVariables still gets an empty ProjectVariantProperties
            // element, because the caller adds that element before this check.
            if (item == null)
            {
                return;
            }

            // VariantProperties always precedes ModifiableParameters, and both elements are
            // written even when their collections are empty.
            var variantsPropertiesCollection = parent.AddElement("VariantProperties");
            if (variantsPropertiesCollection != null)
            {
                WriteVariantProperties(item.ControlVariables, variantsPropertiesCollection);
            }

            var parametersCollection = parent.AddElement("ModifiableParameters");
            if (parametersCollection != null)
            {
                WriteModifiableParameters(item.ModifiableParameters, parametersCollection);
            }
        }

        /// <summary>
        /// Writes one VariantProperty per control variable, in collection order. Namespace and Tag
        /// are omitted when null or empty, while every other scalar is written unconditionally. The
        /// child order is Name, Namespace, Tag, Info, ValueType, Modifiable, TUStartValueRef,
        /// PreDefinedValues, Min, Max, PossibleValues, ValueTable.
        /// </summary>
        private static void WriteVariantProperties(IEnumerable<ControlVariable> collection, XElement xmlCollection)
        {
            foreach (ControlVariable item in collection)
            {
                XElement xmlItem = xmlCollection.AddElement("VariantProperty");

                xmlItem.AddElement("Name", item.Name);
                if (!string.IsNullOrEmpty(item.Namespace))
                {
                    xmlItem.AddElement("Namespace", item.Namespace);
                }
                if (!string.IsNullOrEmpty(item.Tag))
                {
                    xmlItem.AddElement("Tag", item.Tag);
                }
                xmlItem.AddElement("Info", item.Info);
                xmlItem.AddElement("ValueType", item.ValueType);
                xmlItem.AddElement("Modifiable", item.Modifiable);
                xmlItem.AddElement("TUStartValueRef", item.TUStartValueRef);

                WritePreDefinedValues(item, xmlItem);
                // Min and Max are left out entirely when unset, unlike PossibleValues and
                // PreDefinedValues, which appear as empty collections.
                WriteSingleValue("Min", item.Min, xmlItem);
                WriteSingleValue("Max", item.Max, xmlItem);
                WritePossibleValues(item, xmlItem);

                WriteValueTable(item.ValueTable, xmlItem);
            }
        }

        /// <summary>
        /// Each ParameterRef becomes a Parameter element holding only its fully qualified name and
        /// its Modifiable flag.
        /// </summary>
        private static void WriteModifiableParameters(IEnumerable<ParameterRef> collection, XElement xmlCollection)
        {
            foreach (ParameterRef item in collection)
            {
                XElement xmlItem = xmlCollection.AddElement("Parameter");

                xmlItem.AddElement("FullyQualifiedName", item.FullyQualifiedName);
                xmlItem.AddElement("Modifiable", item.Modifiable);
            }
        }

        private static void WritePossibleValues(ControlVariable item, XElement parent)
        {
            var possibleValuesCollection = parent.AddElement("PossibleValues");
            if (possibleValuesCollection != null)
            {
                WriteSingleValueSet("PossibleValue", item.PossibleValues, possibleValuesCollection);
            }
        }

        private static void WritePreDefinedValues(ControlVariable item, XElement parent)
        {
            var preDefinedValuesCollection = parent.AddElement("PreDefinedValues");
            if (preDefinedValuesCollection != null)
            {
                WriteControlVariableValueSet("PreDefinedValue", item.PreDefinedValues, preDefinedValuesCollection);
            }
        }

        private static void WriteSingleValueSet(string name, IEnumerable<SingleValue> collection, XElement xmlCollection)
        {
            foreach (SingleValue singleValue in collection)
            {
                XElement xmlSingleValue = xmlCollection.AddElement(name);
                WriteSingleValueInternal(singleValue, xmlSingleValue);
            }
        }

        /// <summary>
        /// A null value writes nothing, so the element is absent rather than empty.
        /// </summary>
        private static void WriteSingleValue(string name, SingleValue item, XElement parent)
        {
            if (item == null)
            {
                return;
            }

            XElement xmlItem = parent.AddElement(name);
            WriteSingleValueInternal(item, xmlItem);
        }

        /// <summary>
        /// Always writes all five SingleValue fields, in a fixed order.
        /// </summary>
        private static void WriteSingleValueInternal(SingleValue item, XElement xmlItem)
        {
            if (xmlItem == null)
            {
                return;
            }

            xmlItem.AddElement("IntegerValue", item.IntegerValue);
            xmlItem.AddElement("DoubleValue", item.DoubleValue);
            xmlItem.AddElement("StringValue", item.StringValue);
            xmlItem.AddElement("IsHexValue", item.IsHexValue);
            xmlItem.AddElement("IsRawValue", item.IsRawValue);
        }

        private static void WriteControlVariableValueSet(string name, IEnumerable<ControlVariableValue> collection, XElement xmlCollection)
        {
            foreach (ControlVariableValue single in collection)
            {
                XElement xmlSingle = xmlCollection.AddElement(name);

                WriteControlVariableValueInternal(xmlSingle, single);
            }
        }

        /// <summary>
        /// PersistencyGuid is written first. The DependentOnValues and ImplyingValues lists store
        /// only the PersistencyGuid of each referenced value in a VariantPropertyValueRef element,
        /// so those links are kept by guid and not by copying the value.
        /// </summary>
        private static void WriteControlVariableValueInternal(XElement xmlItem, ControlVariableValue item)
        {
            if (xmlItem == null)
            {
                return;
            }

            xmlItem.AddElement("PersistencyGuid", item.PersistencyGuid);

            xmlItem.AddElement("IntegerValue", item.IntegerValue);
            xmlItem.AddElement("DoubleValue", item.DoubleValue);
            xmlItem.AddElement("StringValue", item.StringValue);

            // A null DataValue writes no element, while an empty one writes an empty DataValue
            // element, so the two cases stay distinguishable. Each entry becomes its own Data
            // element.
            if (item.DataValue != null)
            {
                var xmlDataValueCollection = xmlItem.AddElement("DataValue");
                foreach (var b in item.DataValue)
                {
                    xmlDataValueCollection.AddElement("Data", b);
                }
            }

            {
                var dependentOnValuesCollection = xmlItem.AddElement("DependentOnValues");
                foreach (ControlVariableValue value in item.DependentOnValues)
                {
                    dependentOnValuesCollection.AddElement("VariantPropertyValueRef", value.PersistencyGuid);
                }
            }

            {
                var implyingValuesCollection = xmlItem.AddElement("ImplyingValues");
                foreach (ControlVariableValue value in item.ImplyingValues)
                {
                    implyingValuesCollection.AddElement("VariantPropertyValueRef", value.PersistencyGuid);
                }
            }

            {
                // Each dependency is written as a ParameterFileDependency carrying only its
                // ParameterFileKey.
                var xmlParameterDependencyCollection = xmlItem.AddElement("ParameterFileDependencies");
                foreach (var parameterFileDependency in item.ParameterFileDependencies)
                {
                    var xmlParameterFileDependencyCollection = xmlParameterDependencyCollection.AddElement("ParameterFileDependency");
                    xmlParameterFileDependencyCollection.AddElement("ParameterFileKey", parameterFileDependency.ParameterFileKey);
                }
            }

            // IsHexValue and IsRawValue come last here, after the collections, unlike in
            // WriteSingleValueInternal.
            xmlItem.AddElement("IsHexValue", item.IsHexValue);
            xmlItem.AddElement("IsRawValue", item.IsRawValue);
        }

        /// <summary>
        /// A null table writes nothing; otherwise the RestrictValuesToValueTable flag precedes the
        /// entries.
        /// </summary>
        private static void WriteValueTable(ValueTable item, XElement parent)
        {
            if (item == null)
            {
                return;
            }

            XElement xmlValueTable = parent.AddElement("ValueTable");

            xmlValueTable.AddElement("RestrictValuesToValueTable", item.RestrictValuesToValueTable);

            WriteValueTableEntries(item, xmlValueTable);
        }

        private static void WriteValueTableEntries(ValueTable item, XElement parent)
        {
            XElement xmlValueTableEntryCollection = parent.AddElement("ValueTableEntries");
            foreach (ValueTableEntry entry in item.Entries)
            {
                XElement xmlValueTableEntry = xmlValueTableEntryCollection.AddElement("ValueTableEntry");

                // Element names differ from the property names: Value is stored as IntValue and
                // Text as StrValue.
                xmlValueTableEntry.AddElement("IntValue", entry.Value);
                xmlValueTableEntry.AddElement("StrValue", entry.Text);
                xmlValueTableEntry.AddElement("IsHexValue", entry.IsHexValue);
            }
        }
    }
}
