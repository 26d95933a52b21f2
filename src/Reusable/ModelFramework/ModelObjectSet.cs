/*
 * Keeps an ordered list of model objects that belong to a holder object and sends every change
 * through an undoable action. Adding, linking, unlinking, deleting and reordering each build an
 * action, execute it at once and pass it to the model's action manager when one is set;
 * RecordModelTransaction sets one for its lifetime. A master set owns its entries and Clear
 * deletes them; any other set holds links, and Clear or a deleted linked object removes only the
 * link. Lookups scan the list or use a unique-key snapshot and two string indexes, all built
 * lazily and dropped together by InvalidateIndexes. The factory subclasses construct new entries,
 * make this set their master container and add them through the same action path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

using Vector.Reusable.UndoFramework.Core;
using System.Collections.ObjectModel;

namespace Vector.Reusable.ModelFramework
{
	[DataContract(Name = "_MOS")]
	public abstract class ModelObjectSet<T_ModelObject> : IMasterObjectContainer, IModelObjectLinkSource, IModelObjectSet, IModelObjectSetInternal,
		IMasterObjectIndexProvider, IEnumerable<T_ModelObject> where T_ModelObject : ModelObject
	{
		/// <summary>
		/// The holder's InternalModel supplies the action manager and the dirty flag for every
		/// operation in this set.
		/// </summary>
		[DataMember(Name = "_p")]
		protected ModelObject mHolderModelObject;
		/// <summary>
		/// Lookup tables keyed by strings from a caller's callback; null means not built yet, and
		/// InvalidateIndexes resets both to null.
		/// </summary>
		private MultiMap<string, T_ModelObject> mStringIndex1;
		private MultiMap<string, T_ModelObject> mStringIndex2;
		/// <summary>
		/// Ordinal by default; each new MultiMap built in UpdateStringIndexIfRequired takes the
		/// comparer current at that moment.
		/// </summary>
		protected IEqualityComparer<string> mStringComparer;

		/// <summary>
		/// May stay null when nothing was stored; PrimaryObjectContainer creates an empty list on
		/// demand.
		/// </summary>
		[DataMember(Name = "Content")]
		private List<T_ModelObject> mPrimaryObjectContainer;

		/// <summary>
		/// Null until GetUniqueKeyIndexSnapshot builds it; cleared by InvalidateIndexes.
		/// </summary>
		private UniqueKeyIndex<T_ModelObject> mLastUniqueKeyIndexSnapshot;
		/// <summary>
		/// Boxed bool caching IsMasterObjectSet; null means the holder has not been asked yet.
		/// </summary>
		private object mIsMasterObjectSetCache;
		/// <summary>
		/// -1 until SetLinkInfos is called through IModelObjectSetInternal.
		/// </summary>
		private int mLinkType;

		protected ModelObjectSet(ModelObject holderModelObject)
		{
			mHolderModelObject = holderModelObject;
			mLinkType = -1;
			mStringComparer = StringComparer.Ordinal;
		}

		#region Protected members

		protected internal List<T_ModelObject> PrimaryObjectContainer
		{
			// Creating the list lazily means callers never see null, whether the set is new or was
			// deserialized without content.
			get { return mPrimaryObjectContainer ?? (mPrimaryObjectContainer = new List<T_ModelObject>()); }
		}

		#endregion

		#region IModelObjectSet Members

		public bool IsMasterObjectSet
		{
			get
			{
				object prevValue = null;
				// Atomic copy of the cache into a local; a null copy means the holder must be
				// asked and the answer stored.
				Interlocked.Exchange(ref prevValue, mIsMasterObjectSetCache);

				if (null == prevValue)
				{
					prevValue = ObjectSetHolder.IsMasterObjectSet(this);
					Interlocked.Exchange(ref mIsMasterObjectSetCache, prevValue);
				}
				return (bool)mIsMasterObjectSetCache;
			}
		}

		internal void SetIsPrimaryObjectSet()
		{
		}

		void IModelObjectSetInternal.SetLinkInfos(int linkType)
		{
			mLinkType = linkType;
		}

		protected internal int LinkType
		{
			get { return mLinkType; }
		}

		#region Init, Add, Create - Objects

		/// <summary>
		/// Default add path: the action runs before it is recorded, so a recorded add has already
		/// taken effect.
		/// </summary>
		protected void DoCreateAddAndNotifyActionAndRecordAction(int insertAtIndex, T_ModelObject modelObject)
		{
			var action = DoCreateAddAndNotifyAction(insertAtIndex, modelObject);
			DoExecuteAddAndNotifyAction(action);
			DoRecordAction(action);
		}

		protected IVAction DoCreateAddAndNotifyAction(int insertAtIndex, T_ModelObject modelObject)
		{
			return new AddChildAction<T_ModelObject>(this, modelObject, insertAtIndex);
		}

		protected void DoExecuteAddAndNotifyAction(IVAction action)
		{
			action.Execute();
		}

		protected void DoRecordAction(IVAction action)
		{
			// Without an action manager the change still happens but leaves no undo entry.
			if (((IMasterObjectContainer)this).InternalModel.ActionManager != null)
			{
				((IMasterObjectContainer)this).InternalModel.ActionManager.RecordAction(action);
			}
		}

		public void AddLink(T_ModelObject modelObject)
		{
			// Inserting at the current count appends.
			AddLink(modelObject, PrimaryObjectContainer.Count);
		}
		public void AddLink(T_ModelObject modelObject, int insertAtIndex)
		{
			var action = new AddLinkAction<T_ModelObject>(this, modelObject, insertAtIndex);
			action.Execute();

			if (((IMasterObjectContainer)this).InternalModel.ActionManager != null)
			{
				((IMasterObjectContainer)this).InternalModel.ActionManager.RecordAction(action);
			}
		}

		public void AddLinkIfNotContainedYet(T_ModelObject modelObject)
		{
			AddLinkIfNotContainedYet(modelObject, PrimaryObjectContainer.Count);
		}
		public void AddLinkIfNotContainedYet(T_ModelObject modelObject, int insertAtIndex)
		{
			// Contains uses the list's equality check. Example: with A in the set,
			// AddLinkIfNotContainedYet(A) does nothing and AddLinkIfNotContainedYet(B) appends B
			// at index 1.
			if (!Contains(modelObject))
			{
				AddLink(modelObject, insertAtIndex);
			}
		}

		/// <summary>
		/// Subscribed to entries of link sets after deserialization; an object that is not a
		/// T_ModelObject reaches RemoveLink as null.
		/// </summary>
		internal void modelObject_LinkedObjectDeletedEventHandler(ModelObject modelObject)
		{
			RemoveLink(modelObject as T_ModelObject);
		}

		/// <summary>
		/// Like the other mutators, this executes immediately and records only when the model has
		/// an action manager.
		/// </summary>
		public void RemoveLink(T_ModelObject modelObject)
		{
			var action = new RemoveLinkAction<T_ModelObject>(this, modelObject);
			action.Execute();

			if (((IMasterObjectContainer)this).InternalModel.ActionManager != null)
			{
				((IMasterObjectContainer)this).InternalModel.ActionManager.RecordAction(action);
			}
		}
		#endregion

		public void DeleteChild(T_ModelObject modelObject)
		{
			var action = new DeleteChildAction<T_ModelObject>(this, modelObject);
			action.Execute();

			if (((IMasterObjectContainer)this).InternalModel.ActionManager != null)
			{
				((IMasterObjectContainer)this).InternalModel.ActionManager.RecordAction(action);
			}
		}

		public event EventHandler<IndexChangedEventArgs<T_ModelObject>> IndexChanged;

		/// <summary>
		/// The dirty flag is set even when nobody subscribes, so every index notification marks the
		/// model changed.
		/// </summary>
		private void TriggerIndexChanged(T_ModelObject modelObject, int newIndex)
		{
			if (null != IndexChanged)
			{
				IndexChanged(this, new IndexChangedEventArgs<T_ModelObject>(modelObject, newIndex));
			}
			mHolderModelObject.InternalModel.SetDirtyFlag();
		}

		internal void TriggerIndexChangedEventsForAllContainedObjectsBeginningAtIndex(int startIndex)
		{
			// Count is read once. With five entries and startIndex 2, events fire for indices 2, 3
			// and 4, each carrying that entry's position.
			var count = PrimaryObjectContainer.Count;
			for (int i = startIndex; i < count; ++i)
			{
				TriggerIndexChanged(PrimaryObjectContainer[i], i);
			}
		}

		public void ChangeIndex(T_ModelObject modelObject, int newIndex)
		{
			var action = new ChangeIndexAction<T_ModelObject>(this, modelObject, newIndex);
			action.Execute();

			if (((IMasterObjectContainer)this).InternalModel.ActionManager != null)
			{
				((IMasterObjectContainer)this).InternalModel.ActionManager.RecordAction(action);
			}
		}

		public T_ModelObject this[int index]
		{
			get 
			{
				// An index at or past Count returns null instead of throwing; with three entries,
				// this[3] is null.
				if (index >= (PrimaryObjectContainer.Count))
				{
					return null;
				}
				return PrimaryObjectContainer[index];
			}
		}

		#endregion

		#region IMasterObjectContainer Members

		void IMasterObjectContainer.MustDeleteMasterObject(ModelObject modelObject)
		{
			// A delete request from the master-container side becomes a recorded DeleteChild on
			// this set.
			DeleteChild(modelObject as T_ModelObject);
		}

		Model IMasterObjectContainer.InternalModel
		{
			get
			{
				// Returns null when the set has no holder.
				if (null != ObjectSetHolder)
				{
					return ObjectSetHolder.InternalModel;
				}
				return null;
			}
		}

		#endregion

		#region IModelObjectLinkSource Members

		void IModelObjectLinkSource.LinkedObjectDeleted(ModelObject linkDestination)
		{
			RemoveLink(linkDestination as T_ModelObject);
		}

		#endregion

		#region IModelObjectSet Members

		public void Clear()
		{
			// Read once before the loop: master sets delete each entry, and other sets only unlink
			// it.
			bool isMasterObjectSet = IsMasterObjectSet;

			// Iterates a copy, so the per-entry actions can change PrimaryObjectContainer without
			// breaking the loop. Each entry becomes its own action, so clearing three links
			// records three RemoveLinkActions.
			foreach (var entry in PrimaryObjectContainer.ToList())
			{
				if (isMasterObjectSet)
				{
					DeleteChild(entry);
				}
				else
				{
					RemoveLink(entry);
				}
			}
		}

		public int Count
		{
			get { return PrimaryObjectContainer.Count; }
		}

		public ModelObject ObjectSetHolder
		{
			get { return mHolderModelObject; }
		}

		#endregion

		#region IEnumerable<T_ModelObject> Members

		public IEnumerator<T_ModelObject> GetEnumerator()
		{
			return PrimaryObjectContainer.GetEnumerator();
		}

		IEnumerator<ModelObject> IModelObjectSet.GetEnumerator()
		{
			return PrimaryObjectContainer.GetEnumerator();
		}

		/// <summary>
		/// Gets the index of the first occurrence of the given object in the set.
		/// </summary>
		/// <returns>Returns -1 if the object is not in the set.</returns>
		public int IndexOf(ModelObject modelObject)
		{
			// The as cast turns an object of another type into null before the search.
			return PrimaryObjectContainer.IndexOf(modelObject as T_ModelObject);
		}
		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return PrimaryObjectContainer.GetEnumerator();
		}

		#endregion

		#region Index & Search operations

		protected T_ModelObject GetObjectByCriterion(Func<T_ModelObject, bool> criterion)
		{
			return PrimaryObjectContainer.FirstOrDefault(criterion);
		}

		protected IList<T_ModelObject> GetObjectsByCriterion(Predicate<T_ModelObject> criterion)
		{
			return PrimaryObjectContainer.FindAll(criterion).ToList();
		}

		public T_ModelObject GetObjectByUniqueKey(int uniqueKey)
		{
			// Scans the list; GetUniqueKeyIndexSnapshot offers a dictionary lookup over the same
			// keys.
			return GetObjectByCriterion(modelObject => modelObject.State.UniqueKey == uniqueKey);
		}

		public UniqueKeyIndex<T_ModelObject> GetUniqueKeyIndexSnapshot()
		{
			UniqueKeyIndex<T_ModelObject> uniqueKeyIndex = null;
			// Builds the snapshot from the current list on first use and caches it. Later calls
			// reuse it until InvalidateIndexes clears it. UniqueKeyIndex adds each key with
			// Dictionary.Add, so duplicate unique keys make the build throw.
			Interlocked.Exchange(ref uniqueKeyIndex, mLastUniqueKeyIndexSnapshot);

			if (null == uniqueKeyIndex)
			{
				uniqueKeyIndex = new UniqueKeyIndex<T_ModelObject>(PrimaryObjectContainer);
				Interlocked.Exchange(ref mLastUniqueKeyIndexSnapshot, uniqueKeyIndex);
			}
			return uniqueKeyIndex;
		}

		/// <summary>
		/// Determines whether this object set holds the specified object.
		/// </summary>
		public bool Contains(T_ModelObject modelObject)
		{
			return PrimaryObjectContainer.Contains(modelObject);
		}

		/// <summary>
		/// Gets the index of the specified object.
		/// </summary>
		/// <returns>If not found -1 is returned.</returns>
		public int IndexOf(T_ModelObject modelObject)
		{
			return PrimaryObjectContainer.IndexOf(modelObject);
		}

		public ReadOnlyCollection<T_ModelObject> ToReadOnlyCollection()
		{
			// Wraps the live list rather than copying it, so later changes to the set show through
			// the returned collection.
			return new ReadOnlyCollection<T_ModelObject>(PrimaryObjectContainer);
		}

		public ReadOnlyCollection<T_BaseObject> ToBaseObjectCollection<T_BaseObject>()
			where T_BaseObject : class
		{
			var baseObjectList = new List<T_BaseObject>();
			// Entries that are not T_BaseObject become null elements, keeping positions aligned
			// with the set: three entries of which one does not convert give three elements, one
			// of them null.
			PrimaryObjectContainer.ForEach(obj => baseObjectList.Add(obj as T_BaseObject));
			return new ReadOnlyCollection<T_BaseObject>(baseObjectList);
		}

		/// <summary>
		/// Implemented by a derived set to treat its entries as key-value pairs; SetInDictionary
		/// and TryGetFromDictionary reach it by casting this.
		/// </summary>
		public interface ISetAsDictionary<T_Key, T_Value>
		{
			T_Key GetKey(T_ModelObject keyValuePair);
			void SetKey(T_ModelObject keyValuePair, T_Key key);
			T_Value GetValue(T_ModelObject keyValuePair);
			void SetValue(T_ModelObject keyValuePair, T_Value value);
		}

		/// <summary>
		/// Drops all three cached indexes; each is rebuilt from the current list on its next
		/// lookup.
		/// </summary>
		internal void InvalidateIndexes()
		{
			Interlocked.Exchange(ref mStringIndex1, null);
			Interlocked.Exchange(ref mStringIndex2, null);
			Interlocked.Exchange(ref mLastUniqueKeyIndexSnapshot, null);
		}

		/// <summary>
		/// Returns the index that was current for this call, so a concurrent InvalidateIndexes
		/// cannot take it away before the lookup.
		/// </summary>
		private MultiMap<string, T_ModelObject> UpdateStringIndexIfRequired(ref MultiMap<string, T_ModelObject> indexContainer, ReplyStringForStringIndex<T_ModelObject> replyStringForStringIndex)
		{
			MultiMap<string, T_ModelObject> currentIndex = null;
			// Atomic read of the caller's field; an index that is already built is used without
			// locking.
			Interlocked.Exchange(ref currentIndex, indexContainer);
			if (null == currentIndex)
			{
				// Locks on this set and then checks the field again, so only one thread builds the
				// index while others wait and take its result.
				Monitor.Enter(this);
				try
				{
					currentIndex = indexContainer;
					if(null == indexContainer)
					{
						currentIndex = new MultiMap<string, T_ModelObject>(mStringComparer);
						foreach (var entry in PrimaryObjectContainer)
						{
							// Keys come from the callback of the call that builds the index. Later
							// calls with another callback reuse these keys until InvalidateIndexes
							// runs.
							currentIndex.Add(replyStringForStringIndex(entry), entry);
						}
						// Publishes through the ref parameter, which writes straight into
						// mStringIndex1 or mStringIndex2.
						Interlocked.Exchange(ref indexContainer, currentIndex);
					}
				}
				finally
				{
					// An exception from the string callback still releases the monitor.
					Monitor.Exit(this);
				}
			}
			return currentIndex;
		}

		protected IList<T_ModelObject> GetObjectsByStringIndex1(ReplyStringForStringIndex<T_ModelObject> replyStringForStringIndex, string criterion)
		{
			var stringIndex = UpdateStringIndexIfRequired(ref mStringIndex1, replyStringForStringIndex);
			// A missing key yields a new empty list, not null.
			if (stringIndex.ContainsKey(criterion))
			{
				return stringIndex[criterion];
			}
			return new List<T_ModelObject>();
		}

		protected T_ModelObject GetObjectByStringIndex1(ReplyStringForStringIndex<T_ModelObject> replyStringForStringIndex, string criterion)
		{
			var indexResult = GetObjectsByStringIndex1(replyStringForStringIndex, criterion);
			// When several entries share the key, the first one the index holds for it is
			// returned.
			if (null == indexResult || indexResult.Count == 0)
			{
				return null;
			}
			return indexResult[0];
		}

		protected IList<T_ModelObject> GetObjectsByStringIndex2(ReplyStringForStringIndex<T_ModelObject> replyStringForStringIndex, string criterion)
		{
			var stringIndex = UpdateStringIndexIfRequired(ref mStringIndex2, replyStringForStringIndex);
			if (stringIndex.ContainsKey(criterion))
			{
				return stringIndex[criterion];
			}
			return new List<T_ModelObject>();
		}

		protected T_ModelObject GetObjectByStringIndex2(ReplyStringForStringIndex<T_ModelObject> replyStringForStringIndex, string criterion)
		{
			var indexResult = GetObjectsByStringIndex2(replyStringForStringIndex, criterion);
			if (null == indexResult || indexResult.Count == 0)
			{
				return null;
			}
			return indexResult[0];
		}
		#endregion

		void IModelObjectSetInternal.InitLinkDeletedCallbacksOfContainedObjectsAfterDeserialization()
		{
			// Only link sets subscribe, so deleting a linked object removes it from this set
			// through RemoveLink.
			if (!IsMasterObjectSet)
			{
				foreach (var modelObject in PrimaryObjectContainer)
				{
					modelObject.LinkedObjectDeletedEventHandler += modelObject_LinkedObjectDeletedEventHandler;
				}
			}
		}

		// Customize this callback to return false if the set operation should not be executed
		// from external side - default is always true
		// The method is lock protected and must return quickly
		// Unlike for delete the index is known
		protected internal virtual bool LinkAddedCallback(int insertAtIndex, T_ModelObject linkDestination, int linkType)
		{
			return true;
		}

		// Customize this callback to return false if the set operation should not be executed
		// from external side - default is always true
		// The method is lock protected and must return quickly
		protected internal virtual bool LinkRemovedCallback(T_ModelObject linkDestination, int linkType)
		{
			return true;
		}

		// Customize this callback to return false if the set operation should not be executed
		// from external side - default is always true
		// The method is lock protected and must return quickly
		protected internal virtual bool ChildObjectCreatedCallback(int insertAtIndex, T_ModelObject modelObject)
		{
			return true;
		}

		// Customize this callback to return false if the set operation should not be executed
		// from external side - default is always true
		// The method is lock protected and must return quickly
		protected internal virtual bool ChildObjectDeletedCallback(T_ModelObject modelObject)
		{
			return true;
		}

		int IMasterObjectIndexProvider.IndexOfMasterObject(ModelObject modelObject)
		{
			// The as cast sends an object of another type to IndexOf as null.
			return PrimaryObjectContainer.IndexOf(modelObject as T_ModelObject);
		}
	}

	/// <summary>
	/// A set whose element type may be abstract: it creates objects of a concrete type.
	/// </summary>
	[DataContract(Name = "_AOSF")]
	public abstract class AbstractObjectSetWithFactory<T_ModelObject> : ModelObjectSet<T_ModelObject>
		where T_ModelObject : ModelObject
	{
		protected AbstractObjectSetWithFactory(ModelObject holderModelObject)
			: base(holderModelObject)
		{
		}

		/// <summary>
		/// Creates the concrete type, makes this set its master container, then adds it through an
		/// add action that executes and is then recorded.
		/// </summary>
		public T_ConcreteModelObject CreateAndAdd<T_ConcreteModelObject>(int insertAtIndex)
			where T_ConcreteModelObject : T_ModelObject, new()
		{
			var modelObject = new T_ConcreteModelObject();
			((IMasterObject)modelObject).SetMasterContainer(this);
			DoCreateAddAndNotifyActionAndRecordAction(insertAtIndex, modelObject);
			return modelObject;
		}

		/// <summary>
		/// Appends at the current count.
		/// </summary>
		public T_ConcreteModelObject CreateAndAdd<T_ConcreteModelObject>()
			where T_ConcreteModelObject : T_ModelObject, new()
		{
			return CreateAndAdd<T_ConcreteModelObject>(PrimaryObjectContainer.Count);
		}

		/// <summary>
		/// Order differs from the overload without initFunction: the action is recorded first,
		/// initFunction then fills in the new object, and only after that does the add action
		/// execute.
		/// </summary>
		public T_ConcreteModelObject CreateAndAdd<T_ConcreteModelObject>(int insertAtIndex, InitObject<T_ConcreteModelObject> initFunction)
			where T_ConcreteModelObject : T_ModelObject, new()
		{
			var modelObject = new T_ConcreteModelObject();
			((IMasterObject)modelObject).SetMasterContainer(this);
			var action = DoCreateAddAndNotifyAction(insertAtIndex, modelObject);
			DoRecordAction(action);
			initFunction(modelObject);
			DoExecuteAddAndNotifyAction(action);
			return modelObject;
		}

		public T_ConcreteModelObject CreateAndAdd<T_ConcreteModelObject>(InitObject<T_ConcreteModelObject> initFunction)
			where T_ConcreteModelObject : T_ModelObject, new()
		{
			return CreateAndAdd<T_ConcreteModelObject>(PrimaryObjectContainer.Count, initFunction);
		}
	}

	/// <summary>
	/// The same factory path for an element type with a parameterless constructor, plus dictionary
	/// helpers built on ISetAsDictionary.
	/// </summary>
	[DataContract(Name = "_MOSF")]
	public abstract class ModelObjectSetWithFactory<T_ModelObject> : AbstractObjectSetWithFactory<T_ModelObject>
		where T_ModelObject : ModelObject, new()
	{
		protected ModelObjectSetWithFactory(ModelObject holderModelObject)
			: base(holderModelObject)
		{
		}

		public T_ModelObject CreateAndAdd(int insertAtIndex)
		{
			var modelObject = new T_ModelObject();
			((IMasterObject)modelObject).SetMasterContainer(this);
			DoCreateAddAndNotifyActionAndRecordAction(insertAtIndex, modelObject);
			return modelObject;
		}

		public T_ModelObject CreateAndAdd()
		{
			return CreateAndAdd(PrimaryObjectContainer.Count);
		}

		public T_ModelObject CreateAndAdd(int insertAtIndex, InitObject<T_ModelObject> initFunction)
		{
			var modelObject = new T_ModelObject();
			((IMasterObject)modelObject).SetMasterContainer(this);
			// Same order as the generic overload: record, then initialise, then execute the add.
			var action = DoCreateAddAndNotifyAction(insertAtIndex, modelObject);
			DoRecordAction(action);
			initFunction(modelObject);
			DoExecuteAddAndNotifyAction(action);
			return modelObject;
		}

		public T_ModelObject CreateAndAdd(InitObject<T_ModelObject> initFunction)
		{
			return CreateAndAdd(PrimaryObjectContainer.Count, initFunction);
		}

		public T_ModelObject SetInDictionary<T_Key, T_Value>(T_Key key, T_Value value)
			where T_Key : class
			where T_Value : class
		{
			// The set has to implement ISetAsDictionary for these key and value types; the cast is
			// the only way keys and values are read and written here.
			var dictionaryIf = this as ISetAsDictionary<T_Key, T_Value>;

			// Keys are compared with Equals, so equal strings match whatever their instance.
			T_ModelObject foundEntry = PrimaryObjectContainer.Find(modelObject => Equals(dictionaryIf.GetKey(modelObject), key));
			// A missing key appends a new entry through CreateAndAdd, which records its own add
			// action, and then stores the key.
			if (null == foundEntry)
			{
				foundEntry = CreateAndAdd();
				dictionaryIf.SetKey(foundEntry, key);
			}
			// An existing entry takes the given value as well.
			dictionaryIf.SetValue(foundEntry, value);
			return foundEntry;
		}

		public bool TryGetFromDictionary<T_Key, T_Value>(T_Key key, out T_Value valueOut)
			where T_Key : class
			where T_Value : class
		{
			var dictionaryIf = this as ISetAsDictionary<T_Key, T_Value>;
			valueOut = null;

			// Linear search with Equals, where the first matching entry supplies the value; with
			// no match, valueOut stays null and the result is false.
			T_ModelObject foundEntry = PrimaryObjectContainer.Find(modelObject => Equals(dictionaryIf.GetKey(modelObject), key));
			
			if (null != foundEntry)
			{
				valueOut = dictionaryIf.GetValue(foundEntry);
			}
			return (null != foundEntry);
		}
	}
}
