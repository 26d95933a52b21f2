/*
 * Base for model actions that save a clone of a model object's state and its unique key before a
 * change, so undo can put them back.
 */
using Vector.Reusable.UndoFramework.Core;

namespace Vector.Reusable.ModelFramework
{
	abstract class ModelAction : VActionBase
	{
		/// <summary>
		/// Set to null after a restore, so one saved clone is applied by RestoreState at most once.
		/// </summary>
		private ModelObject.InternalState mModelObjectInternalState;
		private int? mPrevUniqueKey;

		#region Members

		protected bool InternalCanExecute
		{
			get;
			set;
		}

		#endregion

		#region Constructors
		protected ModelAction()
		{
			InternalCanExecute = true;
		}
		#endregion

		#region Save & Restore State

		protected void SaveState(ModelObject modelObject)
		{
			mModelObjectInternalState = modelObject.State.Clone();
		}

		protected void SaveUniqueKey(ModelObject modelObject)
		{
			mPrevUniqueKey = modelObject.UniqueKey;
		}

		protected void RestoreState(ModelObject modelObject)
		{
			if (null != mModelObjectInternalState)
			{
				modelObject.State = mModelObjectInternalState;
				mModelObjectInternalState = null;
			}
		}

		protected void RestoreUniqueKey(ModelObject modelObject)
		{
			// Null means no key was saved; a saved key is kept after restoring, so it can be
			// applied again.
			if (mPrevUniqueKey != null)
			{
				modelObject.State.UniqueKey = mPrevUniqueKey.Value;
			}
		}

		#endregion
	}
}
