using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Vector.Reusable.UndoFramework.Extensions;

namespace Vector.Reusable.UndoFramework.Core
{
	/// <summary>
	/// A transaction consists of one or several actions. This action class has to be CanExecute/CanUnExecute based.
	/// That is, the caller has to call CanXXX at least once before calling Execute/Unexecute.
	/// </summary>
	public sealed class VTransaction : IVAction, IDisposable, IUpdateGuiAspect
	{
		/// <summary>
		/// Action manager that executes/unexecutes/records this transaction/action.
		/// </summary>
		private readonly VActionManager mActionManager;

		/// <summary>
		/// All actions which will be executed/unexecuted atomically. This dictionary internally holds 
		/// a boolean that stores if the action was yet executed (in fact, an int is more appropriate but there is
		/// no room for working sets in this class, it'll be used as reference object).
		/// To keep lookups fast (dictionaries O(1) vs. lists O(n)), a dictionary will be used instead of a list.
		/// </summary>
		private readonly Dictionary<IVAction, bool> mActions;

		// separate action to update the gui, should automatically be set from all actions
		// added to this transaction. Can be manually set after creation if required.
		private Action mUpdateGui;

		/// <summary>
		/// Setting the manager's recording flag and current action here is what makes a second
		/// Create throw until Commit or Discard clears the flag.
		/// </summary>
		private VTransaction(VActionManager manager)
		{
			mActionManager = manager;
			manager.IsTransactionRecording = true;
			manager.CurrentAction = this;
			mActions = new Dictionary<IVAction, bool>();
			mUpdateGui = null;
		}  // VTransaction()

		/// <summary>
		/// Only one transaction may record per manager at a time; nesting is rejected rather than
		/// merged.
		/// </summary>
		public static VTransaction Create(VActionManager manager)
		{
			if (manager.IsTransactionRecording)
			{
				throw new VUndoRedoException("A transaction is already being recorded, cannot create stacked transactions");
			}
			return new VTransaction(manager);
		}  // Create()

		public int ActionCount
		{
			get { return mActions.Count; }
		}  // ActionCount

		/// <summary>
		/// True only when every contained action can execute; an empty transaction returns true.
		/// </summary>
		bool IVAction.CanExecute()
		{
			return mActions.All(a => a.Key.CanExecute());
		}  // CanExecute()

		bool IVAction.CanUnExecute()
		{
			return mActions.All(a => a.Key.CanUnExecute());
		}  // CanUnExecute()

		/// <summary>
		/// Each action is flagged true right after it succeeds so a rollback knows exactly which
		/// ones to undo.
		/// </summary>
		void IVAction.Execute()
		{
			// this simple usage of generic exception handling catches a dump of the visual studio debug assistant...
			try
			{
				for (int i = 0; i < mActions.Count; i++)
				{
					// ElementAt on a dictionary is O(n), so this loop is O(n squared); order
					// relies on the dictionary keeping insertion order when nothing is removed.
					IVAction action = mActions.ElementAt(i).Key;
					// Base actions run ExecuteCore directly instead of the public Execute wrapper.
					VActionBase baseAction = action as VActionBase;
					if (baseAction == null)
					{
						action.Execute();
					}
					else
					{
						baseAction.ExecuteCore();
					}
					mActions[action] = true;
				}
			}
			catch
			{
				// Any failure is swallowed after notifying the manager and rolling back, so
				// callers see no exception.
				mActionManager.NotifyFailedTransaction(EnumOpDir.Execute);
				Rollback(EnumOpDir.Execute);
			}

			// Flags are cleared in every case so the next execute or undo starts with all actions
			// marked not done.
			ResetExecutedStates();
		} // Execute()

		void IVAction.UnExecute()
		{
			// this simple usage of generic exception handling catches a dump of the visual studio debug assistant...
			try
			{
				// Undo runs in reverse insertion order; with actions A, B, C it undoes C, then B,
				// then A.
				for (int i = mActions.Count - 1; i >= 0; i--)
				{
					IVAction action = mActions.ElementAt(i).Key;
					action.UnExecute();
					mActions[action] = true;
				}
			}
			catch
			{
				// On failure the actions already undone are executed again to restore the previous
				// state.
				mActionManager.NotifyFailedTransaction(EnumOpDir.Unexecute);
				Rollback(EnumOpDir.Unexecute);
			}

			ResetExecutedStates();
		} // UnExecute()
		
		/// <summary>
		/// Always false, so a transaction stays a separate entry on the undo stack.
		/// </summary>
		bool IVAction.TryToMerge(IVAction actionToMerge)
		{
			// no merging in transactions...
			return false;
		} // TryToMerge()

		/// <summary>
		/// Commit the transaction to the action manager. The transaction will not be executed. Since Commit()
		/// changes the state of the action manager, this action must be undoable (redoable) too.
		/// </summary>
		public void Commit()
		{
			// The flag is cleared before recording so the manager treats this as a finished action
			// and a new transaction can start.
			mActionManager.IsTransactionRecording = false;
			try
			{
				// An empty transaction is never recorded, so no empty undo step appears.
				if (mActions.Count > 0)
				{
					mActionManager.RecordAction(this);
				}
			}
			catch (Exception ex)
			{
				string msg = string.Format(CultureInfo.CurrentCulture, "Error commiting transaction {0}", this);
				throw new VUndoRedoException(msg, ex);
			}
			finally
			{
				// Runs even when recording throws, leaving all flags false.
				ResetExecutedStates();
			}
		}  // Commit()

		/// <summary>
		/// Discards all added actions, the transaction is gone if this method is called.
		/// This method does not access again the action manager.
		/// </summary>
		public void Discard()
		{
			// Nothing is undone here; already applied changes stay applied, only the recorded list
			// is dropped.
			mActions.Clear();
			mActionManager.IsTransactionRecording = false;
		}  // Discard()

		/// <summary>
		/// ActionManager adds new actions to the transaction.
		/// </summary>
		internal void AddAction(IVAction action)
		{
			// Dictionary.Add throws ArgumentException if the same action instance is added twice.
			mActions.Add(action, false);
		}  // AddAction()

		/// <summary>
		/// Operation failed while applying to a series of actions; rollback the changes done by the actions
		/// that were successfully executed.
		/// </summary>
		private void Rollback(EnumOpDir dir)
		{
			switch (dir)
			{
				case EnumOpDir.Execute:
					// Walk backwards so successful actions are undone in the reverse of their
					// execution order.
					for (int i = mActions.Count - 1; i >= 0; i--)
					{
						KeyValuePair<IVAction, bool> pair = mActions.ElementAt(i);
						IVAction action = pair.Key;
						if (mActions[action])
						{
							mActions.ElementAt(i).Key.UnExecute();
						}
					}
					break;
				case EnumOpDir.Unexecute:
					{
						// Only actions marked done and still able to execute are redone; others
						// are skipped silently.
						var actionsToRollback = mActions.Where(pair => pair.Value).Where(pair => pair.Key.CanExecute());
						foreach (var pair in actionsToRollback)
						{
							pair.Key.Execute();
						}
					}
					break;
				case EnumOpDir.Unspec:
					break;
				default:
					// Only reached for a value outside the three declared members.
					throw new ArgumentOutOfRangeException("dir");
			}
		}  // Rollback()

		private void ResetExecutedStates()
		{
			for (int i = 0; i < mActions.Count; i++)
			{
				IVAction action = mActions.ElementAt(i).Key;
				mActions[action] = false;
			}
		}  // ResetExecutedStates()

		/// <summary>
		/// Disposing commits, so a using block records the transaction unless Discard was called
		/// first.
		/// </summary>
		public void Dispose()
		{
			this.Commit();
		}  // Dispose()

		public Action UpdateGui
		{
			get
			{
				// A manually set callback replaces the combined callbacks of the contained
				// actions.
				if (null != mUpdateGui) return mUpdateGui;
				Action action = null;
				foreach (IVAction ivAction in mActions.Keys)
				{
					IUpdateGuiAspect uga = ivAction as IUpdateGuiAspect;
					if (uga != null && uga.UpdateGui != null)
					{
						// Callbacks are combined into one multicast delegate in insertion order;
						// null when no action supplies one.
						action += uga.UpdateGui;
					}
				}
				return action;
			}
			set
			{
				mUpdateGui = value;
			}
		}  // UpdateGui

		internal enum EnumOpDir
		{
			Unspec = 0,
			Execute,
			Unexecute
		}
	}
} // namespace Vector.Reusable.UndoFramework.Core
