using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Base class of all model objects. An object is held by one master container (a master set,
	/// an owning object or the model); fields marked [Child] hold owned objects and sets, fields
	/// marked [Link] hold references to objects owned elsewhere.
	/// </summary>
	[DataContract(Name = "_MO")]
	public abstract class ModelObject : IMasterObject
	{
		#region InternalState

		/// <summary>
		/// The state of an object that an action saves and restores.
		/// </summary>
		public class InternalState
		{
			public InternalState(int uniqueKey)
			{
				UniqueKey = uniqueKey;
				OutgoingSetReferences = new List<IModelObjectSet>();
			}

			public int UniqueKey { get; set; }

			/// <summary>
			/// The sets held by the object.
			/// </summary>
			public List<IModelObjectSet> OutgoingSetReferences { get; private set; }

			public InternalState Clone()
			{
				var clone = new InternalState(UniqueKey);
				clone.OutgoingSetReferences.AddRange(OutgoingSetReferences);
				return clone;
			}
		}

		#endregion

		#region Fields

		private static int sLastUniqueKey;
		private static readonly Dictionary<Type, FieldInfo[]> sReferenceFields = new Dictionary<Type, FieldInfo[]>();

		private InternalState mState;
		private IMasterObjectContainer mMasterContainer;

		/// <summary>
		/// Raised when this object is deleted; link sets and link holders subscribe to it.
		/// </summary>
		public event Action<ModelObject> LinkedObjectDeletedEventHandler;

		#endregion

		#region Properties

		public InternalState State
		{
			// Created lazily because deserialization does not run the constructor.
			get { return mState ?? (mState = new InternalState(Interlocked.Increment(ref sLastUniqueKey))); }
			set { mState = value; }
		}

		public int UniqueKey
		{
			get { return State.UniqueKey; }
		}

		/// <summary>
		/// Index in the master set, or -1 when the master container is no set.
		/// </summary>
		public int IndexInMasterContainer
		{
			get
			{
				var indexProvider = mMasterContainer as IMasterObjectIndexProvider;
				return indexProvider != null ? indexProvider.IndexOfMasterObject(this) : -1;
			}
		}

		/// <summary>
		/// The object that holds this object, directly or through a set; null for the model root.
		/// </summary>
		public ModelObject LogicalParent
		{
			get
			{
				var objectSet = mMasterContainer as IModelObjectSet;
				return objectSet != null ? objectSet.ObjectSetHolder : mMasterContainer as ModelObject;
			}
		}

		public Model InternalModel
		{
			get { return mMasterContainer != null ? mMasterContainer.InternalModel : null; }
		}

		#endregion

		#region IMasterObject Members

		public void ObjectDeletedFromMasterContainer()
		{
			foreach (var field in GetReferenceFields(GetType()))
			{
				var value = field.GetValue(this);
				var objectSet = value as IModelObjectSet;
				if (objectSet != null && objectSet.IsMasterObjectSet)
				{
					objectSet.Clear();
				}
				else if (value is ModelObject && IsChildField(field))
				{
					((ModelObject)value).DeleteFromMasterContainer();
				}
			}
			if (LinkedObjectDeletedEventHandler != null)
			{
				LinkedObjectDeletedEventHandler(this);
			}
			ObjectDeletedCallback();
		}

		public void SetMasterContainer(IMasterObjectContainer masterContainer)
		{
			mMasterContainer = masterContainer;
		}

		public IMasterObjectContainer MasterContainer
		{
			get { return mMasterContainer; }
		}

		public void DeleteFromMasterContainer()
		{
			mMasterContainer.MustDeleteMasterObject(this);
		}

		#endregion

		/// <summary>
		/// Deletes this object with its children through its master container.
		/// </summary>
		public void Delete()
		{
			DeleteFromMasterContainer();
		}

		#region Callbacks

		public virtual bool ObjectCreatedCallback()
		{
			return true;
		}

		public virtual bool ObjectDeletedCallback()
		{
			return true;
		}

		public virtual bool PropertyChangedCallback()
		{
			return true;
		}

		#endregion

		#region Property and reference support

		/// <summary>
		/// Changes a property through an undoable action; the setter writes the field.
		/// </summary>
		protected void SetProperty<T>(T oldValue, T newValue, Action<T> setter)
		{
			var model = InternalModel;
			Model.ExecuteAndRecordAction(model, this, new ChangeModelAction(model, () => ApplyProperty(setter, newValue), () => ApplyProperty(setter, oldValue)));
		}

		private void ApplyProperty<T>(Action<T> setter, T value)
		{
			setter(value);
			if (InternalModel != null)
			{
				PropertyChangedCallback();
			}
			ExplicitNotifyPostPropChange();
		}

		protected void ExplicitNotifyPostPropChange()
		{
			var model = InternalModel;
			if (model != null)
			{
				model.SetDirtyFlag();
				model.NotifyPostPropChange(this);
			}
		}

		/// <summary>
		/// Sets a single owned child ([Child] field) or a single link ([Link] field) through an undoable action.
		/// </summary>
		protected void SetSingleRef<T>(ref T field, T value, Action<T> setter) where T : ModelObject
		{
			var oldValue = field;
			if (ReferenceEquals(oldValue, value))
			{
				return;
			}
			// The field is found by the object it holds, so the new value is set for a moment when the field is empty.
			if (oldValue == null)
			{
				setter(value);
			}
			var fieldInfo = GetReferenceFields(GetType()).FirstOrDefault(f => ReferenceEquals(f.GetValue(this), oldValue ?? value));
			if (oldValue == null)
			{
				setter(null);
			}
			bool isChild = fieldInfo != null && IsChildField(fieldInfo);
			int linkType = GetLinkType(fieldInfo);
			var model = InternalModel;
			Model.ExecuteAndRecordAction(model, this, new ChangeModelAction(model,
				() => ApplySingleRef(setter, oldValue, value, isChild, linkType),
				() => ApplySingleRef(setter, value, oldValue, isChild, linkType)));
		}

		private void ApplySingleRef<T>(Action<T> setter, T from, T to, bool isChild, int linkType) where T : ModelObject
		{
			var model = InternalModel;
			if (isChild)
			{
				if (from != null)
				{
					from.ObjectDeletedFromMasterContainer();
				}
				if (to != null)
				{
					to.SetMasterContainer(this as IMasterObjectContainer);
				}
				setter(to);
				if (model == null)
				{
					return;
				}
				model.SetDirtyFlag();
				if (from != null)
				{
					model.NotifyObjectDeleted(from);
				}
				if (to != null)
				{
					to.ObjectCreatedCallback();
					model.NotifyObjectCreated(to);
				}
				return;
			}
			if (from != null)
			{
				from.LinkedObjectDeletedEventHandler -= SingleLinkedObjectDeleted;
			}
			setter(to);
			if (to != null)
			{
				to.LinkedObjectDeletedEventHandler += SingleLinkedObjectDeleted;
			}
			if (model == null)
			{
				return;
			}
			model.SetDirtyFlag();
			if (from != null)
			{
				model.NotifyObjectUnlinked(this, from, linkType);
			}
			if (to != null)
			{
				model.NotifyObjectLinked(this, to, linkType);
			}
		}

		private void SingleLinkedObjectDeleted(ModelObject linkDestination)
		{
			var linkSource = this as IModelObjectLinkSource;
			if (linkSource != null)
			{
				linkSource.LinkedObjectDeleted(linkDestination);
			}
		}

		/// <summary>
		/// Creates the set on first use and records it as a set of this object.
		/// </summary>
		protected T_Set CreateOrGetObjectSet<T_Set>(ref T_Set field, Func<T_Set> factory) where T_Set : class, IModelObjectSet
		{
			if (field == null)
			{
				var objectSet = factory();
				field = objectSet;
				State.OutgoingSetReferences.Add(objectSet);
				InitSet(objectSet, GetReferenceFields(GetType()).FirstOrDefault(f => ReferenceEquals(f.GetValue(this), objectSet)));
			}
			return field;
		}

		private static void InitSet(IModelObjectSet objectSet, FieldInfo fieldInfo)
		{
			if (fieldInfo != null && !IsChildField(fieldInfo))
			{
				((IModelObjectSetInternal)objectSet).SetLinkInfos(GetLinkType(fieldInfo));
			}
		}

		/// <summary>
		/// A set held in a [Link] field is a link set; any other set owns its objects.
		/// </summary>
		internal bool IsMasterObjectSet(IModelObjectSet objectSet)
		{
			var fieldInfo = GetReferenceFields(GetType()).FirstOrDefault(f => ReferenceEquals(f.GetValue(this), objectSet));
			return fieldInfo == null || IsChildField(fieldInfo);
		}

		#endregion

		#region Structure

		/// <summary>
		/// This object and every object it owns, directly or through its master sets.
		/// </summary>
		internal IEnumerable<ModelObject> GetOwnedObjects()
		{
			yield return this;
			foreach (var field in GetReferenceFields(GetType()))
			{
				var value = field.GetValue(this);
				var objectSet = value as IModelObjectSet;
				IEnumerable<ModelObject> children = Enumerable.Empty<ModelObject>();
				if (objectSet != null && objectSet.IsMasterObjectSet)
				{
					children = ((IEnumerable<ModelObject>)objectSet).ToList();
				}
				else if (value is ModelObject && IsChildField(field))
				{
					children = new[] { (ModelObject)value };
				}
				foreach (var child in children)
				{
					foreach (var modelObject in child.GetOwnedObjects())
					{
						yield return modelObject;
					}
				}
			}
		}

		/// <summary>
		/// Wires the object after deserialization: master containers of its children, its sets and its single links.
		/// </summary>
		internal void InitAfterDeserialization()
		{
			foreach (var field in GetReferenceFields(GetType()))
			{
				var value = field.GetValue(this);
				var objectSet = value as IModelObjectSet;
				if (objectSet != null)
				{
					if (!State.OutgoingSetReferences.Contains(objectSet))
					{
						State.OutgoingSetReferences.Add(objectSet);
					}
					InitSet(objectSet, field);
					if (objectSet.Count > 0 && objectSet.IsMasterObjectSet)
					{
						foreach (var child in (IEnumerable<ModelObject>)objectSet)
						{
							child.SetMasterContainer((IMasterObjectContainer)objectSet);
						}
					}
				}
				else if (value is ModelObject && IsChildField(field))
				{
					((ModelObject)value).SetMasterContainer(this as IMasterObjectContainer);
				}
				else if (value is ModelObject)
				{
					((ModelObject)value).LinkedObjectDeletedEventHandler += SingleLinkedObjectDeleted;
				}
			}
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			var serializableModel = SerializableModel.sSerializableModelHoldingConverters;
			if (serializableModel != null)
			{
				serializableModel.StoreDeSerializedModelObject(this);
			}
		}

		private static bool IsChildField(FieldInfo fieldInfo)
		{
			return !fieldInfo.IsDefined(typeof(LinkAttribute), true);
		}

		private static int GetLinkType(FieldInfo fieldInfo)
		{
			var linkAttribute = fieldInfo != null ? fieldInfo.GetCustomAttribute<LinkAttribute>(true) : null;
			return linkAttribute != null ? linkAttribute.Type : -1;
		}

		/// <summary>
		/// The fields of a type that hold sets, or objects marked [Child] or [Link].
		/// </summary>
		private static FieldInfo[] GetReferenceFields(Type type)
		{
			lock (sReferenceFields)
			{
				FieldInfo[] fields;
				if (!sReferenceFields.TryGetValue(type, out fields))
				{
					var fieldList = new List<FieldInfo>();
					for (var t = type; t != null && t != typeof(ModelObject); t = t.BaseType)
					{
						fieldList.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.Where(f => typeof(IModelObjectSet).IsAssignableFrom(f.FieldType)
								|| (typeof(ModelObject).IsAssignableFrom(f.FieldType) && (f.IsDefined(typeof(ChildAttribute), true) || f.IsDefined(typeof(LinkAttribute), true)))));
					}
					fields = fieldList.ToArray();
					sReferenceFields[type] = fields;
				}
				return fields;
			}
		}

		#endregion
	}
}
