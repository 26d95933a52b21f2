/*
 * Loads a TU model from an XML file or string into the TUModel given at construction. Both entry
 * points pass a reader to LoadFromDocument, which accepts the older VariantProperty element names
 * or the ControlVariable names at each level, pauses model updates, builds refs, values,
 * parameters and file dependencies, then runs a reference-resolving ModelVisitor. The model-loaded
 * notifications run only after LoadFromDocument returns true, and any exception becomes a false
 * return.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities;
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Visitors;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Persistency
{
    public class ModelReader
    {
        /// <summary>
        /// Each load writes into this model; a second load reuses its TUControlVariableValues, so
        /// new refs join the earlier ones.
        /// </summary>
        private readonly TUModel mModel;

        public ModelReader(TUModel model)
        {
            mModel = model;
        }

        public bool LoadControlVariableTUModel(string fileName)
        {
            return LoadFromFile(fileName);
        }

        public bool LoadFromFile(string fileName)
        {
            try
            {
                bool ok;

                // This StreamReader still honours a byte order mark; it is closed before the
                // notifications run.
                using (var f = new StreamReader(fileName, Encoding.UTF8))
                {
                    //load model
                    ok = LoadFromDocument(mModel, f);
                }

                if (ok)
                {
                    NotifyModelLoaded(mModel);
                }

                return ok;
            }
            catch
            {
                return false;
            }
        }

        public bool LoadControlVariableTUModelFromString(string content)
        {
            return LoadFromString(content);
        }

        /// <summary>
        /// Same flow as LoadFromFile on the XML text itself; null content makes the StringReader
        /// throw, giving false.
        /// </summary>
        public bool LoadFromString(string content)
        {
            try
            {
                bool ok;

                using (var f = new StringReader(content))
                {
                    ok = LoadFromDocument(mModel, f);
                }

                if (ok)
                {
                    NotifyModelLoaded(mModel);
                }

                return ok;
            }
            catch
            {
                return false;
            }
        }

        private static void NotifyModelLoaded(Model model)
        {
            // The loaded event is raised last, after the forced update and the dirty-flag reset.
            model.NotifyForceFullUpdate();
            model.ResetDirtyFlag();
            model.TriggerNotifyModelLoaded();
        }

        private static bool LoadFromDocument(TUModel model, TextReader tr)
        {
            XDocument doc;

            // With DTD processing prohibited, a document containing a DOCTYPE makes the reader
            // throw XmlException, which the callers turn into false.
            using (var reader = XmlReader.Create(tr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                doc = XDocument.Load(reader);
            }

            // With neither root name, false is returned before updates are paused.
            var root = doc.Element("TUVariantPropertyModel") ?? doc.Element("TUControlVariableModel");
            
            if (root == null)
            {
                return false;
            }

            // Updates stay paused until NotifyModelLoaded forces the full update; a false return
            // here forces it itself.
            model.StopUpdatesUntilNextFullUpdate();

            //read variant properties
            if (!ReadTUVariantPropertiesModel(model, root))
            {
                model.NotifyForceFullUpdate();
                return false;
            }

            // Runs once after the whole tree is read, so the visitor sees every created object.
            var visitor = new ModelVisitor { ResolveReferences = true };
            visitor.VisitTUModel(model);

            return true;
        }

        private static bool ReadTUVariantPropertiesModel(TUModel item, XContainer parent)
        {
            if (item == null)
            {
                return false;
            }

            // A missing values element gives false, which LoadFromDocument answers with a forced
            // full update.
            var vpRoot = parent.Element("TUVariantPropertyValues") ?? parent.Element("TUControlVariableValues");

            if (vpRoot == null)
            {
                return false;
            }

            if (item.TUControlVariableValues == null)
            {
                item.CreateTUControlVariableValues();
            }

            return ReadProjectVariantProperties(item.TUControlVariableValues, vpRoot);
        }

        private static bool ReadProjectVariantProperties(TUControlVariableValues item, XContainer parent)
        {
            if (item == null)
            {
                return false;
            }

            // Control variables and Parameter elements are both read from this element; without it
            // the load still succeeds and adds nothing.
            var refsRoot = parent.Element("VariantPropertyRefs") ?? parent.Element("ControlVariableRefs");

            if (refsRoot != null)
            {
                ReadVariantPropertyRefs(item, refsRoot);

                ReadParameterRefs(item, refsRoot);
            }

            return true;
        }

        private static void ReadVariantPropertyRefs(TUControlVariableValues item, XContainer xmlCollection)
        {
            // XElement uses reference equality, so Union drops nothing but puts all
            // VariantProperty children first: children ControlVariable A, VariantProperty B,
            // ControlVariable C give refs B, A, C.
            foreach (var xmlItem in xmlCollection.Elements("VariantProperty").Union(xmlCollection.Elements("ControlVariable")))
            {
                // create new vp ref and read its settings.
                var newObj = ModelObjectFactory.CreateControlVariableRef(item);

                xmlItem.ReadElement("FullyQualifiedName", s => newObj.FullyQualifiedName = s);

                xmlItem.ReadElement("Modifiable", s => newObj.Modifiable = s);

                xmlItem.ReadElement("TUStartValueRef", s => newObj.TUStartValueRef = s);


                // read value sets for this vp ref
                ReadVariantPropertyValues(newObj, xmlItem);
            }
        }

        private static void ReadParameterRefs(TUControlVariableValues item, XContainer xmlCollection)
        {
            foreach (var xmlItem in xmlCollection.Elements("Parameter"))
            {
                // create new parameter ref and read its settings.
                var newObj = ModelObjectFactory.CreateParameterRef(item);

                xmlItem.ReadElement("FullyQualifiedName", s => newObj.FullyQualifiedName = s);
                
                xmlItem.ReadElement("Modifiable", s => newObj.Modifiable = s);
            }
        }

        private static void ReadVariantPropertyValues(ControlVariableRef item, XContainer parent)
        {
            var vpRoot = parent.Element("VariantPropertyValues") ?? parent.Element("ControlVariableValues");

            if (vpRoot != null)
            {
                // Both names fill the same set, VariantPropertyValue elements first; CreateAndAdd
                // is handed over so each element creates its own value.
                ReadVariantPropertyValueSet(vpRoot, "VariantPropertyValue", item.ControlVariableValues.CreateAndAdd);
                ReadVariantPropertyValueSet(vpRoot, "ControlVariableValue", item.ControlVariableValues.CreateAndAdd);
            }
        }

        private static void ReadVariantPropertyValueSet(XContainer xmlCollection, string name, System.Func<ControlVariableValue> createValue)
        {
            foreach (var xmlItem in xmlCollection.Elements(name))
            {                
                ReadVariantPropertyValueInternal(xmlItem, createValue);
            }
        }

        private static void ReadVariantPropertyValueInternal(XElement xmlItem, System.Func<ControlVariableValue> createValue)
        {
            if (xmlItem == null)
            {
                return;
            }

            // Created before any field is read, so a childless element still adds a value with
            // defaults: DoubleValue NaN, empty strings, null DataValue.
            var value = createValue();

            // Without this element the value generates a new GUID on first read.
            xmlItem.ReadElement("PersistencyGuid", s => value.PersistencyGuid = s);

            // The persistency setters restore both numbers independently; the public DoubleValue
            // setter would overwrite IntegerValue with the rounded double and throw
            // OverflowException beyond the int range.
            xmlItem.ReadElement("IntegerValue", value.SetIntegerValueFromPersistency);
            xmlItem.ReadDoubleElement("DoubleValue", value.SetDoubleValueFromPersistency);
            xmlItem.ReadElement("StringValue", s => value.StringValue = s);
            xmlItem.ReadElement("IsHexValue", s => value.IsHexValue = s);
            xmlItem.ReadElement("IsRawValue", s => value.IsRawValue = s);
            
            // An empty DataValue element gives an empty list; values without the element keep
            // DataValue null.
            xmlItem.RunOnElement("DataValue", x => value.DataValue = new System.Collections.Generic.List<byte>());
            xmlItem.RunOnElements("DataValue", "Data", x =>
            {
                if (value.DataValue == null)
                {
                    value.DataValue = new System.Collections.Generic.List<byte>();
                }
                
                // The byte goes to the list in place, bypassing the DataValue setter, and only
                // through TryParse's callback.
                x.TryParse(s => value.DataValue.Add(s));
            });

            // Each ParameterFileDependency child becomes one dependency owned by this value.
            xmlItem.RunOnElements("ParameterFileDependencies", "ParameterFileDependency", x =>
            {
                var newObj = ModelObjectFactory.CreateParameterFileDependency(value);
                x.ReadElement("ParameterFileKey", s => newObj.ParameterFileKey = s);
            });
        }
    }
}
