/*
 * Undoable model actions: each runs its work once until undone, records any actions raised during
 * that work through the model, and on undo takes those back before reverting itself.
 * NestingModelAction holds the once-only guard and the nested recording. ChangeModelAction
 * supplies the work as two delegates. SetPropertyGroupAction gathers already-applied property
 * actions into one step. The ModelObjectSetAction family adds, deletes, links, unlinks or moves
 * one object in a ModelObjectSet. Each of those first asks the set's callback or checks
 * membership, and when Apply returns false its undo does nothing.
 */
using System;
using System.Collections.Generic;
using Vector.Reusable.UndoFramework.Core;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// A model action that runs once until it is undone; the actions recorded while it runs (the
	/// cascade of a delete, for instance) are undone with it.
	/// </summary>
	abstract class NestingModelAction : ModelAction
	{
		/// <summary>
		/// May be null; ExecuteCore then runs DoExecute directly and records no nested actions.
		/// </summary>
		private readonly Model mModel;
		/// <summary>
		/// Guards both directions: a second execute with no undo in between returns at once, and an
		/// undo before any execute does nothing.
		/// </summary>
		private bool mIsDone;
		/// <summary>
		/// Filled by each ExecuteCore through the model, so a redo replaces the previous recording
		/// with a fresh one; stays null when mModel is null.
		/// </summary>
		private IVAction mNestedActions;

		protected NestingModelAction(Model model)
		{
			mModel = model;
		}

		protected Model Model
		{
			get { return mModel; }
		}

		protected abstract void DoExecute();
		protected abstract void DoUnExecute();

		protected internal override void ExecuteCore()
		{
			// The model executes an action before it records it, and recording executes it again.
			if (mIsDone)
			{
				return;
			}
			// Set before DoExecute runs, so a call back into ExecuteCore during DoExecute returns
			// at once instead of running the work twice.
			mIsDone = true;
			if (mModel == null)
			{
				DoExecute();
				return;
			}
			mNestedActions = mModel.RecordNestedActions(DoExecute);
		}

		protected internal override void UnExecuteCore()
		{
			if (!mIsDone)
			{
				return;
			}
			mIsDone = false;
			// The actions recorded while this one ran are undone first, in reverse of the order
			// they were done in.
			if (mNestedActions != null)
			{
				mNestedActions.UnExecute();
			}
			// The action's own revert runs last, after the cascade recorded inside it has been
			// taken back.
			DoUnExecute();
		}
	}

	/// <summary>
	/// A change given by its execute and undo steps (property changes, single references).
	/// </summary>
	class ChangeModelAction : NestingModelAction
	{
		/// <summary>
		/// Neither delegate is checked for null here; a null one throws only when executed or
		/// undone.
		/// </summary>
		private readonly Action mExecute;
		private readonly Action mUnExecute;

		public ChangeModelAction(Model model, Action execute, Action unExecute)
			: base(model)
		{
			mExecute = execute;
			mUnExecute = unExecute;
		}

		protected override void DoExecute()
		{
			mExecute();
		}

		protected override void DoUnExecute()
		{
			mUnExecute();
		}
	}

	/// <summary>
	/// The property changes made inside one GroupSetPropertyActions block, as one undo step.
	/// </summary>
	class SetPropertyGroupAction : ModelAction
	{
		private readonly List<IVAction> mActions = new List<IVAction>();
		/// <summary>
		/// Starts as done because the gathered property actions were applied before being added, so
		/// the first ExecuteCore (when the group is recorded) changes nothing and only a redo after
		/// an undo replays them.
		/// </summary>
		private bool mIsDone = true;

		internal int Depth { get; set; }

		internal int ActionCount
		{
			get { return mActions.Count; }
		}

		internal void AddAction(IVAction action)
		{
			mActions.Add(action);
		}

		protected internal override void ExecuteCore()
		{
			if (mIsDone)
			{
				return;
			}
			mIsDone = true;
			// Replays in the order the changes were added.
			mActions.ForEach(action => action.Execute());
		}

		protected internal override void UnExecuteCore()
		{
			if (!mIsDone)
			{
				return;
			}
			mIsDone = false;
			// Reverse order so repeated changes of one property end on its earliest old value: for
			// a name set p→a→b, b→a is undone first, then a→p.
			for (int i = mActions.Count - 1; i >= 0; i--)
			{
				mActions[i].UnExecute();
			}
		}
	}

	/// <summary>
	/// Base of the set actions; a change refused by the set's callback is neither done nor undone.
	/// </summary>
	abstract class ModelObjectSetAction<T_ModelObject> : NestingModelAction where T_ModelObject : ModelObject
	{
		protected readonly ModelObjectSet<T_ModelObject> mObjectSet;
		protected readonly T_ModelObject mModelObject;
		/// <summary>
		/// Target position for add, link and move; delete and remove pass -1 and fill it in Apply
		/// from where the object actually was.
		/// </summary>
		protected int mIndex;
		/// <summary>
		/// Whether Apply went through; DoUnExecute calls Revert only when it did, so a refused
		/// change is never reverted.
		/// </summary>
		private bool mIsApplied;

		protected ModelObjectSetAction(ModelObjectSet<T_ModelObject> objectSet, T_ModelObject modelObject, int index)
			: base(((IMasterObjectContainer)objectSet).InternalModel)
		{
			mObjectSet = objectSet;
			mModelObject = modelObject;
			mIndex = index;
		}

		protected abstract bool Apply();
		protected abstract void Revert();

		protected override void DoExecute()
		{
			mIsApplied = Apply();
		}

		protected override void DoUnExecute()
		{
			if (mIsApplied)
			{
				Revert();
			}
		}

		/// <summary>
		/// Invalidates cached indexes and raises index-changed events for every object from index
		/// onward, since all of them shifted by one. Unlike Remove, this does not set the dirty
		/// flag.
		/// </summary>
		protected void Insert(int index)
		{
			mObjectSet.PrimaryObjectContainer.Insert(index, mModelObject);
			mObjectSet.InvalidateIndexes();
			mObjectSet.TriggerIndexChangedEventsForAllContainedObjectsBeginningAtIndex(index);
		}

		/// <summary>
		/// Returns the position the object had before removal, so a revert can reinsert it at the
		/// same place.
		/// </summary>
		protected int Remove()
		{
			var index = mObjectSet.IndexOf(mModelObject);
			mObjectSet.PrimaryObjectContainer.RemoveAt(index);
			mObjectSet.InvalidateIndexes();
			mObjectSet.TriggerIndexChangedEventsForAllContainedObjectsBeginningAtIndex(index);
			Model.SetDirtyFlag();
			return index;
		}

		/// <summary>
		/// Subscribes the set to the object's LinkedObjectDeletedEventHandler; Unlink removes the
		/// same handler, so link and unlink must stay paired.
		/// </summary>
		protected void Link(int index)
		{
			Insert(index);
			mModelObject.LinkedObjectDeletedEventHandler += mObjectSet.modelObject_LinkedObjectDeletedEventHandler;
			Model.NotifyObjectLinked(mObjectSet.ObjectSetHolder, mModelObject, mObjectSet.LinkType);
		}

		protected int Unlink()
		{
			var index = Remove();
			mModelObject.LinkedObjectDeletedEventHandler -= mObjectSet.modelObject_LinkedObjectDeletedEventHandler;
			Model.NotifyObjectUnlinked(mObjectSet.ObjectSetHolder, mModelObject, mObjectSet.LinkType);
			return index;
		}

		/// <summary>
		/// The set becomes the object's master container before it is inserted; the creation
		/// callback and the model notification follow once it is in place.
		/// </summary>
		protected void Add(int index)
		{
			mModelObject.SetMasterContainer(mObjectSet);
			Insert(index);
			mModelObject.ObjectCreatedCallback();
			Model.NotifyObjectCreated(mModelObject);
		}

		/// <summary>
		/// Used when an add is undone; it runs ObjectDeletedCallback itself, while
		/// DeleteChildAction.Apply relies on ObjectDeletedFromMasterContainer instead.
		/// </summary>
		protected int Delete()
		{
			var index = Remove();
			mModelObject.ObjectDeletedCallback();
			Model.NotifyObjectDeleted(mModelObject);
			return index;
		}
	}

	class AddChildAction<T_ModelObject> : ModelObjectSetAction<T_ModelObject> where T_ModelObject : ModelObject
	{
		public AddChildAction(ModelObjectSet<T_ModelObject> objectSet, T_ModelObject modelObject, int insertAtIndex)
			: base(objectSet, modelObject, insertAtIndex)
		{
		}

		protected override bool Apply()
		{
			// A refusal leaves the set untouched and makes this action's undo a no-op.
			if (!mObjectSet.ChildObjectCreatedCallback(mIndex, mModelObject))
			{
				return false;
			}
			Add(mIndex);
			return true;
		}

		protected override void Revert()
		{
			Delete();
		}
	}

	class DeleteChildAction<T_ModelObject> : ModelObjectSetAction<T_ModelObject> where T_ModelObject : ModelObject
	{
		public DeleteChildAction(ModelObjectSet<T_ModelObject> objectSet, T_ModelObject modelObject)
			: base(objectSet, modelObject, -1)
		{
		}

		protected override bool Apply()
		{
			// An object that is not in the set, or a delete refused by the callback, leaves
			// everything as it was.
			if (!mObjectSet.Contains(mModelObject) || !mObjectSet.ChildObjectDeletedCallback(mModelObject))
			{
				return false;
			}
			// Deleting the children and dropping the links to the object runs ObjectDeletedCallback.
			mModelObject.ObjectDeletedFromMasterContainer();
			// Remembering the old position makes undo put the object back where it was, e.g. a
			// selector deleted from index 0 returns to index 0.
			mIndex = Remove();
			Model.NotifyObjectDeleted(mModelObject);
			return true;
		}

		protected override void Revert()
		{
			// Add raises ObjectCreatedCallback and NotifyObjectCreated; by the time this runs, the
			// recorded cascade has already been undone.
			Add(mIndex);
		}
	}

	class AddLinkAction<T_ModelObject> : ModelObjectSetAction<T_ModelObject> where T_ModelObject : ModelObject
	{
		public AddLinkAction(ModelObjectSet<T_ModelObject> objectSet, T_ModelObject modelObject, int insertAtIndex)
			: base(objectSet, modelObject, insertAtIndex)
		{
		}

		protected override bool Apply()
		{
			if (!mObjectSet.LinkAddedCallback(mIndex, mModelObject, mObjectSet.LinkType))
			{
				return false;
			}
			Link(mIndex);
			return true;
		}

		protected override void Revert()
		{
			Unlink();
		}
	}

	class RemoveLinkAction<T_ModelObject> : ModelObjectSetAction<T_ModelObject> where T_ModelObject : ModelObject
	{
		public RemoveLinkAction(ModelObjectSet<T_ModelObject> objectSet, T_ModelObject modelObject)
			: base(objectSet, modelObject, -1)
		{
		}

		protected override bool Apply()
		{
			if (!mObjectSet.Contains(mModelObject) || !mObjectSet.LinkRemovedCallback(mModelObject, mObjectSet.LinkType))
			{
				return false;
			}
			// The index the link had is kept so Revert can relink it at the same place.
			mIndex = Unlink();
			return true;
		}

		protected override void Revert()
		{
			Link(mIndex);
		}
	}

	class ChangeIndexAction<T_ModelObject> : ModelObjectSetAction<T_ModelObject> where T_ModelObject : ModelObject
	{
		private int mOldIndex;

		public ChangeIndexAction(ModelObjectSet<T_ModelObject> objectSet, T_ModelObject modelObject, int newIndex)
			: base(objectSet, modelObject, newIndex)
		{
		}

		/// <summary>
		/// No callback is asked; only membership is checked. mIndex counts positions after the
		/// removal: moving an object from 0 to 3 in a set of five removes it (four left) and
		/// inserts at 3, and undo removes it from 3 and reinserts it at 0.
		/// </summary>
		protected override bool Apply()
		{
			if (!mObjectSet.Contains(mModelObject))
			{
				return false;
			}
			mOldIndex = Remove();
			Insert(mIndex);
			return true;
		}

		protected override void Revert()
		{
			Remove();
			Insert(mOldIndex);
		}
	}
}
