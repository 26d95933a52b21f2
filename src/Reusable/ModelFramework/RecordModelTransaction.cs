/*
 * Scopes undo recording. The constructor gives the model an action manager and opens a transaction
 * on it. Dispose commits and Discard drops the transaction, and both first detach the manager, so
 * later changes go unrecorded.
 */
using Vector.Reusable.UndoFramework.Core;

namespace Vector.Reusable.ModelFramework
{
	public class RecordModelTransaction : System.IDisposable
	{
		private readonly Model mModel;
		private readonly VTransaction mTransaction;

		public RecordModelTransaction(VActionManager actionManager, Model model)
		{
			mModel = model;
			model.ActionManager = actionManager;
			mTransaction = VTransaction.Create(actionManager);
		}

		public void Discard()
		{
			mModel.ActionManager = null;
			mTransaction.Discard();
		}

		public void Dispose()
		{
			mModel.ActionManager = null;
			mTransaction.Commit();
		}
	}
}
