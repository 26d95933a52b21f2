/*
 * Base of a model that reaches its objects through the field marked [ModelRoot], records changes
 * as undoable actions and tells observers about them. A change from a model object goes through
 * ExecuteAndRecordAction, which runs the action and then hands it to an open property group of
 * that object or to the current action manager; while an undo or redo runs, it is not recorded.
 * Notifications go through the IModelHierarchyWalker to four observer lists in a fixed order, and
 * can be stopped until a full update. SetDirtyFlag raises DirtyFlagChanged when the flag changes,
 * and raises ModelChanged once per change or once per collecting block. Initialize wires a
 * deserialized object tree to this model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Vector.Reusable.UndoFramework.Core;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Base class of a model: it holds the model root in the field marked [ModelRoot], the action
	/// manager that records the changes for undo/redo, the observers and the dirty flag.
	/// </summary>
	[DataContract(Name = "_M")]
	public abstract class Model : IMasterObjectContainer, IModelObserverSupport, IDirtyFlagAspect, IModelEvents, IDisposable
	{
		#region Fields

		// Fields are created lazily, since deserialization does not run the constructor.
		private List<IModelObserver> mPriorObservers;
		private List<IModelObserver> mObservers;
		private List<IModelObserver> mPostObservers;
		private List<IModelObserver> mModelMappers;
		/// <summary>
		/// While this is set, Notify drops notifications instead of queuing them;
		/// NotifyForceFullUpdate clears it.
		/// </summary>
		private bool mUpdatesStopped;
		private bool mFullUpdateComingOnNextIdle;
		private bool mIsDirty;
		/// <summary>
		/// Nesting depth of StartCollectingModelChangedEvent calls; mModelChangedPending notes a
		/// change made while the depth is above zero.
		/// </summary>
		private int mCollectModelChangedDepth;
		private bool mModelChangedPending;
		private VActionManager mActionManager;
		/// <summary>
		/// Set only inside RecordNestedActions, where it takes precedence over mActionManager.
		/// </summary>
		private VActionManager mNestedActionManager;
		/// <summary>
		/// Keyed by object identity; each open group collects the actions of one object until its
		/// outermost block finishes.
		/// </summary>
		private Dictionary<ModelObject, SetPropertyGroupAction> mSetPropertyGroupActions;

		#endregion

		#region Abstract members

		protected abstract void DoDisposeModel();

		public abstract IModelHierarchyWalker ModelHierarchyWalker { get; }

		#endregion

		#region IMasterObjectContainer Members

		/// <summary>
		/// By default the model deletes nothing when asked to remove an object it holds directly.
		/// </summary>
		public virtual void MustDeleteMasterObject(ModelObject modelObject)
		{
		}

		/// <summary>
		/// The model ends the chain of containers that ModelObject.InternalModel follows upward.
		/// </summary>
		public Model InternalModel
		{
			get { return this; }
		}

		#endregion

		#region Actions

		/// <summary>
		/// The manager that records the changes; null while it undoes or redoes an action, so the
		/// changes that follow from that are not recorded again.
		/// </summary>
		public VActionManager ActionManager
		{
			get
			{
				// Inside RecordNestedActions the nested manager receives the actions, even while
				// the outer manager is executing.
				if (mNestedActionManager != null)
				{
					return mNestedActionManager;
				}
				return (mActionManager != null && !mActionManager.ActionIsExecuting) ? mActionManager : null;
			}
			set { mActionManager = value; }
		}

		/// <summary>
		/// Runs an action's change and returns the actions recorded meanwhile, as one transaction.
		/// </summary>
		internal IVAction RecordNestedActions(Action execute)
		{
			// Without a manager nothing is recorded, so the change runs and null is returned
			// instead of a transaction.
			if (mActionManager == null)
			{
				execute();
				return null;
			}
			var nestedActionManager = new VActionManager();
			// The transaction is created before execute runs, so the actions recorded during
			// execute fall into it.
			var transaction = VTransaction.Create(nestedActionManager);
			// The previous nested manager is kept so calls can nest, and the finally restores it
			// even when execute throws.
			var outerActionManager = mNestedActionManager;
			mNestedActionManager = nestedActionManager;
			try
			{
				execute();
			}
			finally
			{
				mNestedActionManager = outerActionManager;
			}
			return transaction;
		}

		/// <summary>
		/// Executes the action of a model object and records it, or adds it to the object's open property group.
		/// </summary>
		internal static void ExecuteAndRecordAction(Model model, ModelObject modelObject, IVAction action)
		{
			// The action always runs, even without a model; only the recording depends on the
			// model and its manager.
			action.Execute();
			if (model == null || model.ActionManager == null)
			{
				return;
			}
			// An open group of the object takes the action, so it is recorded later as part of one
			// group action.
			var groupAction = model.GetSetPropertyGroupAction(modelObject);
			if (groupAction != null)
			{
				groupAction.AddAction(action);
				return;
			}
			model.ActionManager.RecordAction(action);
		}

		internal SetPropertyGroupAction InitOrGetSetPropertyGroupAction(ModelObject modelObject)
		{
			if (mSetPropertyGroupActions == null)
			{
				// Reference equality keeps lookups on identity even where a model object overrides
				// Equals.
				mSetPropertyGroupActions = new Dictionary<ModelObject, SetPropertyGroupAction>(ReferenceEqualityComparer.Instance);
			}
			SetPropertyGroupAction groupAction;
			if (!mSetPropertyGroupActions.TryGetValue(modelObject, out groupAction))
			{
				groupAction = new SetPropertyGroupAction();
				mSetPropertyGroupActions[modelObject] = groupAction;
			}
			// Depth counts nested opens for the object: opening twice gives 2, and only the second
			// FinishSetPropertyGroupAction call records the group.
			groupAction.Depth++;
			return groupAction;
		}

		internal SetPropertyGroupAction GetSetPropertyGroupAction(ModelObject modelObject)
		{
			SetPropertyGroupAction groupAction = null;
			if (mSetPropertyGroupActions != null)
			{
				mSetPropertyGroupActions.TryGetValue(modelObject, out groupAction);
			}
			return groupAction;
		}

		/// <summary>
		/// Closes the group opened last for the object; the outermost block records it as one action.
		/// </summary>
		internal void FinishSetPropertyGroupAction(ModelObject modelObject)
		{
			var groupAction = GetSetPropertyGroupAction(modelObject);
			if (--groupAction.Depth > 0)
			{
				return;
			}
			mSetPropertyGroupActions.Remove(modelObject);
			// An empty group is dropped without being recorded, and nothing is recorded while
			// ActionManager is null during undo or redo.
			if (groupAction.ActionCount > 0 && ActionManager != null)
			{
				ActionManager.RecordAction(groupAction);
			}
		}

		#endregion

		#region IModelObserverSupport Members

		private static void Register(ref List<IModelObserver> observers, IModelObserver modelObserver)
		{
			if (observers == null)
			{
				observers = new List<IModelObserver>();
			}
			// Registering the same observer twice in one list has no effect, but one observer can
			// still sit in several lists.
			if (!observers.Contains(modelObserver))
			{
				observers.Add(modelObserver);
			}
		}

		public void RegisterModelObserver(IModelObserver modelObserver)
		{
			Register(ref mObservers, modelObserver);
		}

		public void RegisterPriorModelObserver(IModelObserver modelObserver)
		{
			Register(ref mPriorObservers, modelObserver);
		}

		public void RegisterPostModelObserver(IModelObserver modelObserver)
		{
			Register(ref mPostObservers, modelObserver);
		}

		public void RegisterModelMapper(IModelObserver modelObserver)
		{
			Register(ref mModelMappers, modelObserver);
		}

		public void UnregisterModelObserver(IModelObserver modelObserver)
		{
			foreach (var observers in new[] { mPriorObservers, mObservers, mPostObservers, mModelMappers }.Where(list => list != null))
			{
				observers.Remove(modelObserver);
			}
			// Also drops the walker's cached interface lookups for the observer's type.
			if (ModelHierarchyWalker != null)
			{
				ModelHierarchyWalker.UnregisterModelObserver(modelObserver);
			}
		}

		/// <summary>
		/// The observers in the order prior, normal, post and model mappers; only the mappers when asked.
		/// </summary>
		private List<IModelObserver> GetObservers(bool modelMappersOnly)
		{
			var lists = modelMappersOnly
				? new[] { mModelMappers }
				: new[] { mPriorObservers, mObservers, mPostObservers, mModelMappers };
			// ToList builds a new list, so an observer that registers or unregisters during a
			// notification does not change the loop in progress.
			return lists.Where(list => list != null).SelectMany(list => list).ToList();
		}

		private void Notify(bool modelMappersOnly, Action<IModelHierarchyWalker, IModelObserver> call)
		{
			// With updates stopped or no walker, the notification is dropped, not queued.
			if (mUpdatesStopped || ModelHierarchyWalker == null)
			{
				return;
			}
			foreach (var modelObserver in GetObservers(modelMappersOnly))
			{
				call(ModelHierarchyWalker, modelObserver);
			}
		}

		public void NotifyPostPropChange(ModelObject modelObject)
		{
			NotifyPostPropChange(modelObject, false);
		}

		public void NotifyPostPropChange(ModelObject modelObject, bool modelMappersOnly)
		{
			Notify(modelMappersOnly, (walker, observer) => walker.CallPostPropChange(observer, modelObject));
		}

		public void NotifyObjectDeleted(ModelObject modelObject)
		{
			NotifyObjectDeleted(modelObject, false);
		}

		public void NotifyObjectDeleted(ModelObject modelObject, bool modelMappersOnly)
		{
			Notify(modelMappersOnly, (walker, observer) => walker.CallPostDelete(observer, modelObject));
		}

		public void NotifyObjectCreated(ModelObject modelObject)
		{
			NotifyObjectCreated(modelObject, false);
		}

		public void NotifyObjectCreatedAndInitialized(ModelObject modelObject)
		{
			var complexObject = modelObject as IComplexObjectInitialization;
			if (complexObject != null)
			{
				complexObject.ObjectInitFinished();
			}
			NotifyObjectCreated(modelObject);
		}

		public void NotifyObjectCreated(ModelObject modelObject, bool modelMappersOnly)
		{
			Notify(modelMappersOnly, (walker, observer) => walker.CallObjectCreated(observer, modelObject));
		}

		public void NotifyObjectLinked(ModelObject linkSource, ModelObject linkDestination, int linkType)
		{
			NotifyObjectLinked(linkSource, linkDestination, linkType, false);
		}

		public void NotifyObjectLinked(ModelObject linkSource, ModelObject linkDestination, int linkType, bool modelMappersOnly)
		{
			Notify(modelMappersOnly, (walker, observer) => walker.CallObjectLinked(observer, linkSource, linkDestination, linkType));
		}

		public void NotifyObjectUnlinked(ModelObject linkSource, ModelObject linkDestination, int linkType)
		{
			NotifyObjectUnlinked(linkSource, linkDestination, linkType, false);
		}

		public void NotifyObjectUnlinked(ModelObject linkSource, ModelObject linkDestination, int linkType, bool modelMappersOnly)
		{
			Notify(modelMappersOnly, (walker, observer) => walker.CallObjectUnlinked(observer, linkSource, linkDestination, linkType));
		}

		/// <summary>
		/// Ends stopped updates and tells every observer to update in full.
		/// </summary>
		public void NotifyForceFullUpdate()
		{
			// The flags are cleared before the observers are told, so notifications they trigger
			// while updating are delivered.
			mUpdatesStopped = false;
			mFullUpdateComingOnNextIdle = false;
			GetObservers(false).ForEach(observer => observer.OnNotifyForceFullUpdate());
		}

		public void StopUpdatesAndForceFullUpdateOnNextIdle()
		{
			mUpdatesStopped = true;
			mFullUpdateComingOnNextIdle = true;
			GetObservers(false).ForEach(observer => observer.OnNotifyFullUpdateIsDoneOnNextIdle());
		}

		public void StopUpdatesUntilNextFullUpdate()
		{
			mUpdatesStopped = true;
			GetObservers(false).ForEach(observer => observer.OnNotifyUpdatesDeferredUntilNextFullUpdate());
		}

		public bool FullUpdateComingOnNextIdle
		{
			get { return mFullUpdateComingOnNextIdle; }
		}

		#endregion

		#region IDirtyFlagAspect Members

		public event EventHandler DirtyFlagChanged;
		public event EventHandler ModelChanged;

		public bool IsDirty
		{
			get { return mIsDirty; }
		}

		public void SetDirtyFlag()
		{
			// DirtyFlagChanged is raised only when the flag turns from clean to dirty, while
			// ModelChanged follows every call.
			if (!mIsDirty)
			{
				mIsDirty = true;
				if (DirtyFlagChanged != null)
				{
					DirtyFlagChanged(this, EventArgs.Empty);
				}
			}
			// Inside a collecting block the event waits for EndCollectingModelChangedEvent.
			if (mCollectModelChangedDepth > 0)
			{
				mModelChangedPending = true;
			}
			else if (ModelChanged != null)
			{
				ModelChanged(this, EventArgs.Empty);
			}
		}

		public void ResetDirtyFlag()
		{
			if (mIsDirty)
			{
				mIsDirty = false;
				if (DirtyFlagChanged != null)
				{
					DirtyFlagChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The changes until the matching EndCollectingModelChangedEvent raise ModelChanged once.
		/// </summary>
		public void StartCollectingModelChangedEvent()
		{
			mCollectModelChangedDepth++;
		}

		public void EndCollectingModelChangedEvent()
		{
			// Example: Start, Start, a change, End leaves the depth at 1 and returns; the second
			// End reaches 0 and raises ModelChanged once. A block without changes raises nothing.
			if (--mCollectModelChangedDepth > 0 || !mModelChangedPending)
			{
				return;
			}
			mModelChangedPending = false;
			if (ModelChanged != null)
			{
				ModelChanged(this, EventArgs.Empty);
			}
		}

		#endregion

		#region IModelEvents Members

		public virtual void ModelBecomingInvalid()
		{
		}

		public virtual void ModelDisposed()
		{
		}

		public virtual void ModelLoaded()
		{
		}

		public virtual void ModelCleared()
		{
		}

		public void TriggerNotifyModelLoaded()
		{
			((IModelEvents)this).ModelLoaded();
		}

		#endregion

		#region Model structure

		private FieldInfo GetModelRootField()
		{
			// Searches the public and non-public instance fields of the runtime type, and uses the
			// first one marked [ModelRoot].
			return GetType().FindMembers(MemberTypes.Field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				(m, filterCriteria) => m.IsDefined(typeof(ModelRootAttribute), false), null).OfType<FieldInfo>().FirstOrDefault();
		}

		/// <summary>
		/// Every object reachable from the model root through owned children and master sets.
		/// </summary>
		public IList<ModelObject> GetAllModelObjects()
		{
			var rootField = GetModelRootField();
			var root = rootField != null ? rootField.GetValue(this) as ModelObject : null;
			// The list starts with the root, since GetOwnedObjects yields an object before its
			// children; a missing or null root gives an empty list.
			return root != null ? root.GetOwnedObjects().ToList() : new List<ModelObject>();
		}

		/// <summary>
		/// Wires the objects of a deserialized model to their containers, sets and links.
		/// </summary>
		public void Initialize()
		{
			var allModelObjects = GetAllModelObjects();
			if (allModelObjects.Count > 0)
			{
				// Only the root gets the model as its container; each object then sets the
				// containers of its own children in InitAfterDeserialization.
				allModelObjects[0].SetMasterContainer(this);
			}
			foreach (var modelObject in allModelObjects)
			{
				modelObject.InitAfterDeserialization();
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// The subclass cleans up first, then ModelDisposed runs.
			DoDisposeModel();
			((IModelEvents)this).ModelDisposed();
		}

		#endregion
	}
}
