using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Diagnostics;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// A model that can be deserialized/serialized to/from xml for its own version. It can also transform xml of its previous version to xml of its current version first, and then deserialize.
	/// This usually is the baseclass for the top most model in the project. Version dependent conversions are located in defined support classes, that are referenced through this baseclass.
	/// </summary>
	[DataContract(Name = "_SM")] //Name of class must be short
	public abstract class SerializableModel : Model
	{
		#region constants

		/// <summary>
		/// The interfaces are matched by simple name through Type.GetInterface, so any interface
		/// with this name in any namespace qualifies a type as a known type.
		/// </summary>
		private const string MASTER_OBJECT_INTERFACE_NAME = "IMasterObject";
		private const string MASTER_OBJECT_CONTAINER_INTERFACE_NAME = "IMasterObjectContainer";
		#endregion

		#region storage

		/// <summary>
		/// Keyed by the source version of a conversion step; an entry may hold null when no
		/// converter exists for that step, and the cache is emptied after each successful load.
		/// </summary>
		private readonly Dictionary<int, IConvertVersion> mDictVersionConverters = new Dictionary<int, IConvertVersion>();

		//Store all ModelObjects that are deserialized from the latest file into an intermediate list. This is necessary to call conversion methods on the new ModelObject that can
		//only be applied if the ModelObject is completely deserialized.
		internal static SerializableModel sSerializableModelHoldingConverters;
		/// <summary>
		/// Null except during a load that converts an older file; StoreDeSerializedModelObject
		/// ignores objects while it is null, so files already at the current version collect
		/// nothing.
		/// </summary>
		List<ModelObject> mDeSerializedModelObjects;

		// ReSharper disable InconsistentNaming
		//Store the model version for which the state files are stored
		[DataMember(Name = "FileFormatVersion")]
		private int mVersion;
		// ReSharper restore InconsistentNaming

		#endregion

		#region constructor

		/// <summary>
		/// Constructor
		/// </summary>
		protected SerializableModel()
		{
			// A new model always carries the current version, so it is written with the current
			// version and is never run through converters on reload.
			mVersion = CurrentVersion;
		}
		#endregion

		#region model versioning abstracts
		/// <summary>
		/// Returns current model version. This version must be added to SupportedModelVersions. 
		/// </summary>
		protected abstract int CurrentVersion { get; }

		/// <summary>
		/// Returns a version converter instance for the specified model version. If null, no version converter exists for this file.
		/// </summary>
		protected abstract IConvertVersion GetVersionConverterForVersion(int version);
		#endregion

		#region model version converter integration 

		#region Interface IDeserializationCallback
		/// <summary>
		/// Called by DataContractSerializer after this instance is filled from XML, before
		/// ReadObject returns.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			Initialize();
		}
		#endregion


		private void StartCollectingDeSerializedModelObjects()
		{
			mDeSerializedModelObjects = new List<ModelObject>();
		}

		private void FinishCollectingDeSerializedModelObjects()
		{
			mDeSerializedModelObjects = null;
		}

		internal void StoreDeSerializedModelObject(ModelObject modelObject)
		{
			if (mDeSerializedModelObjects != null)
			{
				mDeSerializedModelObjects.Add(modelObject);
			}
		}

		/// <summary>
		/// Runs after the model root has been moved into this instance, so every converter sees
		/// fully deserialized objects; null cache entries are skipped.
		/// </summary>
		private void CallConvertersForDeSerializedModelObjects()
		{
			if (mDictVersionConverters == null)
				return;
			if (mDeSerializedModelObjects == null)
				return;
			foreach (var modelObject in mDeSerializedModelObjects)
			{
				foreach (ConvertVersionBase converter in mDictVersionConverters.Values) //More than one converter? Makes no sense, but could be possible....
				{
					if (converter != null)
					{
						converter.PerformPostProcessingAfterDeSerialization(modelObject);
					}
				}
			}
		}

		/// <summary>
		/// Returns version converter for specified version. If no converter is available, an exception is thrown. 
		/// The versions are handled in a dictionary. The converters are also stored in the dictionary, so each converter converts from its version to the next until target version is reached.
		/// </summary>
		/// <param name="version"> </param>
		private IConvertVersion InternalGetVersionConverterForVersion(int version)
		{
			//Store every converter to avoid expensive new instantiations if the same convert is needed more than once.
			//This is safe since the number of converters is limited to one step in the future, so memory consumption is also minimal.
			if (!mDictVersionConverters.ContainsKey(version))
			{
				// The abstract lookup runs once per version per load; a null result is cached too
				// and means the step needs no conversion.
				mDictVersionConverters[version] = GetVersionConverterForVersion(version);
			}
			return mDictVersionConverters[version];
		}
		#endregion

		#region serialization/deserialization

		/// <summary>
		/// Generic types are excluded because only closed, non-generic types are collected; the
		/// namespace filter is a prefix match, so sibling namespaces sharing the prefix also match.
		/// </summary>
		private static IEnumerable<Type> GetModelObjectTypesOfAssembly(Assembly assemblyContainingModel, string namespaceRoot)
		{
			//The DataContractSerializer serializes the whole model tree starting from its root. Types of all known type members must be passed, that are contained by the model objects. Additionally all types of the collections are needed.
			// ReSharper disable once RedundantEnumerableCastCall
			var modelObjectTypes = assemblyContainingModel.GetTypes()
				.Where(type => !type.IsGenericType)
				.Where(type => type.GetInterface(MASTER_OBJECT_INTERFACE_NAME) != null || type.GetInterface(MASTER_OBJECT_CONTAINER_INTERFACE_NAME) != null)
				.Where(type => type.Namespace != null && type.Namespace.StartsWith(namespaceRoot))
				.ToList();
			return modelObjectTypes;
		}

		/// <summary>
		/// Serializes the model to a stream. The stream has an XML format. Master objects are marked with "__V_MetaAttributes__", all their components are marked with "Reference",
		/// they are given an unique (with respect to the file) id like "#i40", and all their members (regular class members as well as object set members) are integrated in the respective xml tag.
		/// The xml consists of two scopes: A model tree and a flat list of all master objects contained in the model (that occur more than once due to object set referencing caused by
		/// cardinality "many to many" or "one to many"). The first instance of a master object that is found in the model tree defines the properties of the master object.
		/// Subsequent instances of that master object that may exist due to many to many object sets are expressed as short form "<Master id="i40"/>". All instances are printed,
		/// although the file format would also allow to omit subsequent master objects as they can be found through object set references.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="assemblyContainingModel"> </param>
		/// <param name="stream"></param>
		public bool WriteAsDataContract<T_Model>(Stream stream, Assembly assemblyContainingModel, string fileName)
		{
			var namespaceRoot = typeof(T_Model).Namespace;
			var modelObjectTypes = GetModelObjectTypesOfAssembly(assemblyContainingModel, namespaceRoot);
			XmlWriter xmlWriter = null;
			try
			{
				// preserveObjectReferences is true so objects reached through several paths are
				// written once and referenced by id, keeping shared references on reload.
				var dataContractSerializer = new DataContractSerializer(typeof(T_Model), new DataContractSerializerSettings { KnownTypes = modelObjectTypes, MaxItemsInObjectGraph = int.MaxValue, PreserveObjectReferences = true });
				var xmlWriterSettings = new XmlWriterSettings{Indent = true};
				using (xmlWriter = XmlWriter.Create(stream, xmlWriterSettings))
				{
					// Since a Model may contain redundant object pointers, an object id based serialization is needed
					dataContractSerializer.WriteObject(xmlWriter, this);
					// Closing flushes before the stream is used; the second Close in finally is
					// harmless because closing an XmlWriter twice is allowed.
					xmlWriter.Close();
				}
			}
			catch (Exception e)
			{
				// Any serialization failure is reported only as a trace warning and a false
				// return.
				Trace.TraceWarning(e.Message);
				return false;
			}
			finally
			{
                if (xmlWriter != null)
                {
                    xmlWriter.Close();
                }
			}          
			return true;
		}

		public string WriteAsDataContract<T_Model>(Assembly assemblyContainingModel)
		{
			var ms = new MemoryStream();
			try
			{
				// The bool result is not checked.
				WriteAsDataContract<T_Model>(ms, assemblyContainingModel, string.Empty);
				var retStr = System.Text.Encoding.UTF8.GetString(ms.ToArray());
				ms.Close();
				return retStr;
			}
			finally
			{
				if (ms != null)
				{
					ms.Dispose();
				}
			}
		}

		/// <summary>
		/// Each time a new file is opened, a new root model is created and initialized from version converters (if necessary). The complete model reference tree is copied from one model instance to the other.
		/// This is necessary due to garbage collector memory management of .Net. After a new file has been opened, the old model is no longer referenced and marked for cleanup.
		/// </summary>
		public T_Model CloneModel<T_Model>(Assembly assemblyContainingModel) where T_Model : SerializableModel, new()
		{
			// Cloning is a full write and read round trip, so only members marked for data
			// contract serialization survive into the clone.
			using (var stream = new MemoryStream())
			{
				WriteAsDataContract<T_Model>(stream, assemblyContainingModel, string.Empty);
				var clone = new T_Model();
				// The read runs on the clone, which also closes the stream; the later Close and
				// using Dispose are then no-ops.
				clone.ReadFromDataContract<T_Model>(stream, assemblyContainingModel);
				stream.Close();
				return clone;
			}
		}

		/// <summary>
		/// Returns -1 for unparsable XML, a missing root, a missing FileFormatVersion element or a
		/// non-integer value; -1 is lower than any current version, so such input goes down the
		/// conversion path.
		/// </summary>
		private int GetFileFormatVersionFromStream(Stream stream)
		{
			stream.Seek(0, SeekOrigin.Begin);
			// The reader is not disposed because disposing it would close the stream that is read
			// again afterwards.
			var sr = new StreamReader(stream);
			XDocument xdoc;
			try
			{
				xdoc = XDocument.Load(XmlReader.Create(sr, new XmlReaderSettings { IgnoreWhitespace = true, DtdProcessing = DtdProcessing.Prohibit }));
			}
			catch (XmlException e)
			{
				Trace.TraceWarning(e.Message);
				// The stream is not rewound on this path; callers rewind before reading again.
				return -1;
			}
			var xRoot = xdoc.Root;
			if (xRoot != null)
			{
				var xVersion = xRoot.Element(XName.Get("FileFormatVersion", ConvertVersionBase.NS_MODEL_FRAMEWORK));
				if (xVersion == null) 
					return -1; // no version number
				var version = 0;
				if (int.TryParse(xVersion.Value, out version))
				{
					stream.Seek(0, SeekOrigin.Begin);
					return version;
				}
			}
			stream.Seek(0, SeekOrigin.Begin);
			return -1;
		}

		/// <summary>
		/// Reads the XML from the stream. The type parameter <code>T_Model</code> determines what type to instantiate from the Data Contract.
		/// The serializer that needs to be used for each particular model element is determined from the Element structure of eachmodel element.
		/// Deserialization is performed in three steps:
		/// Step 1: Deserialization of the XML structure. Each master object type's instance will have a pointer to the file stream, so the stream itself must have a life time as long
		/// as model objects keep referencing it. This makes single file models with lazy file load capabilities possible (not implemented yet).
		/// It also performs filup of the whole model, as attributes are filled, so attribute set interface setters are called too. Object set members are filled partially, as new master
		/// objects occur during MasterObject deserialization. Those references are only masterobject references, no object set entries are entered at this time.
		/// All master object instances are stored in an internal list that is not public and is only used temporarily. Master objects hold a pointer to that list until deserialization has
		/// been completed.
		/// Step 2: Call XmlReader instance methods. The values of all reference members have no valid value yet: Since master objects that are forward referenced in the model are deserialized as
		/// only twin instances of their respective Master object, values of new master objects cannot be assigned to masterobject references yet. The master object reference list that is
		/// accumulated in step 1 is now used to set all master object references.
		/// Object set setters are now also informed about new object with the OnReferenceResolved method. They are now able to set the backwards reference.
		/// Step 3: Call per object converters, that are not implemented as XSLTs, or work with a deserialized object tree better than XSLTs. Configuration is now also possible.
		/// Step 4: Store back the updated backwards references of all object set members.
		/// </summary>
		/// <param name="unconvertedStream">The stream to read from.</param>
		/// <param name="assemblyContainingModel"> </param>
		/// <returns> Deserialized model object.</returns>
		public bool ReadFromDataContract<T_Model>(string content, Assembly assemblyContainingModel) where T_Model : SerializableModel
		{
			return this.ReadFromDataContract<T_Model>(content, assemblyContainingModel, null);
		}

		public bool ReadFromDataContract<T_Model>(string content, Assembly assemblyContainingModel, string fileName) where T_Model : SerializableModel
		{
			var data = System.Text.Encoding.UTF8.GetBytes(content);
			using (var unconvertedStream = new MemoryStream(data))
			{
				return ReadFromDataContract<T_Model>(unconvertedStream, assemblyContainingModel, fileName);
			}
		}

		public bool ReadFromDataContract<T_Model>(Stream unconvertedStream, Assembly assemblyContainingModel) where T_Model : SerializableModel
		{
		    return this.ReadFromDataContract<T_Model>(unconvertedStream, assemblyContainingModel, null);
        }

		public bool ReadFromDataContract<T_Model>(Stream unconvertedStream, Assembly assemblyContainingModel, string fileName) where T_Model : SerializableModel
		{
			Stream effectiveStream;
			// A load that failed before may have left collected objects and cached converters.
			FinishCollectingDeSerializedModelObjects();
			mDictVersionConverters.Clear();
			var version = GetFileFormatVersionFromStream(unconvertedStream);

			// convert, if necessary
			if (version < CurrentVersion)
			{
				StartCollectingDeSerializedModelObjects();

				var fs = unconvertedStream as FileStream;
				if (fs != null)
				{
					try
					{
						// A backup next to the original file is attempted before conversion;
						// failures are ignored so a read-only location does not block loading.
						File.Copy(fs.Name, string.Format("{0}.bak", fs.Name), true);
					}
                    catch (Exception)
					{
					}
				}

				{
					var oldStream = unconvertedStream;
					var stream = unconvertedStream;
					// Starting at -1 for an unversioned file asks for converters from -1 upward.
					for (var v = version; v < CurrentVersion; v++)
					{
						var converter = InternalGetVersionConverterForVersion(v);
						if (converter != null)
						{
							string errors;
							// Each converter reads the output of the previous step; when a step
							// returns the same stream, as the no-change converters do, the chain
							// continues on that stream.
							var ok = converter.Convert(oldStream, out stream, out errors, fileName);
							if (!ok)
							{
								try
								{
									if (oldStream != null) oldStream.Close();
									if (stream != null) stream.Close();
								}
								catch (Exception ex)
								{
									Trace.TraceWarning(ex.Message);
								}
								return false;
							}
						}
						// An intermediate output is closed once the next step has read it.
						if (oldStream != stream && oldStream != unconvertedStream)
						{
							oldStream.Close();
						}
						// When a step has no converter, stream still holds the last output, so the
						// chain passes it on unchanged.
						oldStream = stream;
					}
					effectiveStream = stream;
				}
			}
			else if (version > CurrentVersion)
			{
				//File is not yet seen or not yet used, but it is not consistent, Abort. Reason: If somebody updated the model and forgot to add the new version to the list in the transformer, loading would succeed, but lead to unforeseen results, it now rejected the version.
				return false;
			}
			else
			{
				effectiveStream = unconvertedStream;
			}

			//Deserialize into model classes
			effectiveStream.Seek(0, SeekOrigin.Begin);
			var type = typeof(T_Model);
			var namespaceRoot = type.Namespace;
			var modelObjectTypes = GetModelObjectTypesOfAssembly(assemblyContainingModel, namespaceRoot);
			XmlDictionaryReader reader = null;
			T_Model deserializedModel;
			// Deserialize the data and read it from the instance.
			Monitor.Enter(typeof(SerializableModel));
			sSerializableModelHoldingConverters = this;
			try
			{
				// Quotas are raised to their maximum so large or deeply nested models are not
				// rejected by the default reader limits.
				var quotas = new XmlDictionaryReaderQuotas { MaxStringContentLength = int.MaxValue, MaxDepth = int.MaxValue };
				reader = XmlDictionaryReader.CreateTextReader(effectiveStream, quotas);
				var dataContractSerializer = new DataContractSerializer(type, new DataContractSerializerSettings { KnownTypes = modelObjectTypes, MaxItemsInObjectGraph = int.MaxValue, PreserveObjectReferences = true });
				deserializedModel = (T_Model)dataContractSerializer.ReadObject(reader, true);
			}
			catch (Exception e)
			{
				Trace.TraceWarning(e.Message);
				return false;
			}
			finally
			{
				if (reader != null)
					reader.Close();
				// All streams are closed here, both the converted one and the caller's stream,
				// even when deserialization succeeds.
				effectiveStream.Close();
				if (unconvertedStream != null)
					unconvertedStream.Close();				
				// Cleared before the lock is released so no later load sees this model as the
				// holder of converters.
				sSerializableModelHoldingConverters = null;
				Monitor.Exit(typeof(SerializableModel));
			}

			if (deserializedModel == null)
				return false;

			// The root must be moved into this instance first, because converters and the link
			// callbacks walk this model's objects.
			InitFromDeserializedModel(deserializedModel);
			CallConvertersForDeSerializedModelObjects();
			// Must follow the converter calls, which iterate the collected list.
			FinishCollectingDeSerializedModelObjects();
			InitLinkDeletedCallbacksOfAllObjectSetsAfterDeserialization();

			// Cached converters are released so the next load asks GetVersionConverterForVersion
			// again.
			mDictVersionConverters.Clear();
			//Initialize the model. Should be overwritten by derived classes to ensure that everything is initialized that needs initialization after a new model has been opened.
			TriggerNotifyModelLoaded();
			return true;
		}

		private void InitLinkDeletedCallbacksOfAllObjectSetsAfterDeserialization()
		{
			foreach (var modelObject in GetAllModelObjects())
			{
				foreach (var objectSet in modelObject.State.OutgoingSetReferences)
				{
					((IModelObjectSetInternal)objectSet).InitLinkDeletedCallbacksOfContainedObjectsAfterDeserialization();
				}
			}
		}

		private void InitFromDeserializedModel(SerializableModel deSerializedModel)
		{
			var thisModelType = GetType();
			// Find the fieldinfo that is marked with a tag ModelRootAttribute
			IList<MemberInfo> fieldInfos = thisModelType.FindMembers(MemberTypes.Field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, (m, filterCriteria) => (m.GetCustomAttributes(false).OfType<ModelRootAttribute>().Any()), null);
			// Only a model with exactly one field marked ModelRootAttribute is copied; with none
			// or several, this instance keeps its own root unchanged.
			if (fieldInfos.Count == 1)
			{
				var memberInfo = fieldInfos[0] as FieldInfo;
				var deSerialModelObject = memberInfo.GetValue(deSerializedModel);
				if (deSerialModelObject != null)
				{
					memberInfo.SetValue(this, deSerialModelObject);
					var deSerialModelMasterObject = deSerialModelObject as ModelObject;
					((IMasterObject)deSerialModelMasterObject).SetMasterContainer(this);
					// The root field is cleared on the temporary model before it is disposed so
					// disposing it does not affect the moved tree.
					memberInfo.SetValue(deSerializedModel, null);
					//v2.1.2 ModelChecker needs this. The caches in the project need to know about deserialization.
					// ReSharper disable once SuspiciousTypeConversion.Global
					var deSerializedModelDisposable = deSerializedModel as IDisposable;
					if (deSerializedModelDisposable != null)
						deSerializedModelDisposable.Dispose();
				}
			}
		}
		#endregion
	}
}
