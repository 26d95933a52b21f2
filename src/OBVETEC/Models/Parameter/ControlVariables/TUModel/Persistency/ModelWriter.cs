/*
 * Serializes a TUModel into an XML tree and returns it either as a file or as a string.
 * WriteToDocument creates the root with a format version. The private static writers then descend
 * from the model to its value set, its references, their values and their dependencies, each
 * adding its element under the one its caller created. Both public paths rebuild the tree from the
 * model held since construction on every call and turn any exception into a result value.
 * WriteControlVariableTUModel and WriteControlVariableTUModelToString only forward to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel;
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Persistency
{
    public class ModelWriter
    {
        /// <summary>
        /// Kept for the writer's lifetime and never checked for null; a null model throws inside
        /// the write and is reported as false or as an empty string.
        /// </summary>
        private readonly TUModel mModel;

        public ModelWriter(TUModel model)
        {
            mModel = model;
        }

        public bool WriteControlVariableTUModel(string fileName)
        {
            return WriteToFile(fileName);
        }

        public bool WriteToFile(string fileName)
        {
            // Output is indented UTF-8, and CloseOutput makes disposing the writer also close the
            // file stream it opened.
            XmlWriterSettings xws = new XmlWriterSettings { Indent = true, CloseOutput = true, Encoding = Encoding.UTF8 };
            try
            {
                // The document is built before the file is opened, so a model that fails to
                // serialize leaves the old file as it was.
                XDocument xd = WriteToDocument(mModel);
                using (XmlWriter xw = XmlWriter.Create(fileName, xws))
                {
                    xd.WriteTo(xw);
                    // The return value is fixed here, but the using block still disposes and
                    // flushes the writer afterwards; an exception during that disposal reaches the
                    // catch and turns the result into false.
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string WriteControlVariableTUModelToString()
        {
            return WriteToString();
        }

        public string WriteToString()
        {
            try
            {
                XDocument xd = WriteToDocument(mModel);
                return  xd.ToString();
            }
            catch (Exception)
            {
                // An empty string means failure; a successful call is never empty, because the
                // root element is always written.
                return string.Empty;
            }
        }
        
        private static XDocument WriteToDocument(TUModel model)
        {
            XDocument xd = new XDocument();
            // FileFormatVersion is the root's first child and uses the same constant TUModel
            // reports as CurrentVersion, so a reader meets the version before any values.
            XElement xmltu = new XElement(XName.Get("TUVariantPropertyModel"));
            xmltu.AddElement("FileFormatVersion", TUModel.CURRENT_VERSION);
            xd.Add(xmltu);

            WriteTUVariantPropertyModel(model, xmltu);

            return xd;
        }

        private static void WriteTUVariantPropertyModel(TUModel item, XElement parent)
        {
            // This element is added even when the model has no value set; it then stays empty
            // because the next call returns at once.
            XElement xmlControlVariableValues = new XElement(XName.Get("TUVariantPropertyValues"));
            parent.Add(xmlControlVariableValues);
            WriteTUVariantPropertyValues(item.TUControlVariableValues, xmlControlVariableValues);
        }

        private static void WriteTUVariantPropertyValues(TUControlVariableValues item, XElement parent)
        {
            if (item == null)
            {
                return;
            }
            
            // One VariantPropertyRefs element holds both kinds of entries: all VariantProperty
            // entries first, then all Parameter entries.
            XElement xmlCollection = parent.AddElement("VariantPropertyRefs");
            if (xmlCollection == null)
            {
                return;
            }
            
            WriteVariantPropertyRefs(item.ControlVariableRefs, xmlCollection);
            WriteParameterRefs(item.ModifiableParameters, xmlCollection);
        }

        private static void WriteVariantPropertyRefs(IEnumerable<ControlVariableRef> collection, XElement xmlCollection)
        {
            foreach (ControlVariableRef item in collection)
            {
                XElement xmlItem = xmlCollection.AddElement("VariantProperty");
                xmlItem.AddElement("FullyQualifiedName", item.FullyQualifiedName);
                xmlItem.AddElement("Modifiable", item.Modifiable);
                // Only the stored start-value reference is written here, not the value it points
                // to; the values themselves follow under VariantPropertyValues.
                xmlItem.AddElement("TUStartValueRef", item.TUStartValueRef);
                WriteVariantPropertyValues(item, xmlItem);
            }
        }

        private static void WriteParameterRefs(IEnumerable<ParameterRef> collection, XElement xmlCollection)
        {
            foreach (ParameterRef item in collection)
            {
                XElement xmlItem = xmlCollection.AddElement("Parameter");
                xmlItem.AddElement("FullyQualifiedName", item.FullyQualifiedName);
                xmlItem.AddElement("Modifiable", item.Modifiable);
            }
        }
        
        private static void WriteVariantPropertyValues(ControlVariableRef item, XElement parent)
        {
            XElement xmlControlVariableValues = parent.AddElement("VariantPropertyValues");
            if (xmlControlVariableValues == null)
            {
                return;
            }
            
            WriteVariantPropertyValueSet("VariantPropertyValue", item.ControlVariableValues, xmlControlVariableValues);
        }

        private static void WriteVariantPropertyValueSet(string name, IEnumerable<ControlVariableValue> collection, XElement xmlCollection)
        {
            foreach (ControlVariableValue ep in collection)
            {
                // One element per value, in collection order, named by the caller; the only caller
                // passes VariantPropertyValue.
                XElement xmlItem = xmlCollection.AddElement(name);
                WriteVariantPropertyValueInternal(xmlItem, ep);
            }
        }
        
        private static void WriteVariantPropertyValueInternal(XElement xmlItem, ControlVariableValue item)
        {
            if (xmlItem == null)
            {
                return;
            }

            // Every scalar field is written for each value, whichever is in use, so each value
            // element has the same set of children.
            xmlItem.AddElement("PersistencyGuid", item.PersistencyGuid);
            xmlItem.AddElement("IntegerValue", item.IntegerValue);
            xmlItem.AddElement("DoubleValue", item.DoubleValue);
            xmlItem.AddElement("StringValue", item.StringValue);
            xmlItem.AddElement("IsHexValue", item.IsHexValue);
            xmlItem.AddElement("IsRawValue", item.IsRawValue);
            
            // A null array omits DataValue, while an empty array gives an empty DataValue element,
            // so the two cases stay distinguishable. Each byte becomes its own Data child in array
            // order, so a three-byte array gives three Data elements.
            if (item.DataValue != null)
            {
                XElement xmldv = xmlItem.AddElement("DataValue");
                foreach (byte b in item.DataValue)
                {
                    xmldv.AddElement("Data", b);
                }
            }
            
            {
                // Unlike DataValue, this list element is written even when there are no
                // dependencies; each dependency is recorded only by its parameter file key.
                XElement xmlListParameterFileDependencies = xmlItem.AddElement("ParameterFileDependencies");
                foreach (ParameterFileDependency pfd in item.ParameterFileDependencies)
                {
                    XElement xmlParameterFileDependency = xmlListParameterFileDependencies.AddElement("ParameterFileDependency");
                    xmlParameterFileDependency.AddElement("ParameterFileKey", pfd.ParameterFileKey);
                }
            }
        }
    }
}
