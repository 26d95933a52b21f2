using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Vector.Reusable.UndoFramework.Extensions;

namespace Vector.Reusable.UndoFramework.Core
{
	/// <summary>
	/// Undo list with a position; mCurrentIndex points at the action undone next, and -1 means all
	/// actions are undone.
	/// </summary>
	internal class History
	{
		/// <summary>
		/// Das Array ist bewusst nicht als Queue implementiert, weil bei der Queue der Zugriff auf
		/// einzelne Werten nicht möglich ist
		/// </summary>
        private readonly List<IVAction> mActions;

        /// <summary>
		/// An dieser Stelle befindet sich der aktuelle Wert im Undo-Backup
		/// </summary>
		private int mCurrentIndex;

		/// <summary>
		/// Index, bei dem das Modell zuletzt als gespeichert markiert wurde
		/// </summary>
		private int mSavedIndex;

		/// <summary>
		/// Anzahl der in der Historie enthaltenden Aktionen; wenn negativ, so ist keine Einschränkung enthalten!
		/// </summary>
        private readonly int mCapacity;

	    /// <summary>
	    /// A negative capacity means no limit; with capacity 0 every appended action is dropped
	    /// again at once.
	    /// </summary>
	    internal History(int capacity)
		{
			this.mCapacity = capacity;
			this.mActions = new List<IVAction>();
			this.mCurrentIndex = -1;
			// -1 means no saved state has been marked yet.
			this.mSavedIndex = -1;
		}

        /// <summary>
        /// Default capacity is 100 actions.
        /// </summary>
        internal History()
            :this(100)
        {
            
        }

	    /// <summary>
	    /// Appending after undo drops the redo branch beyond mCurrentIndex.
	    /// </summary>
	    internal void AppendAction(IVAction action)
		{
			//zunchst alle Aktionen nach dem aktuellen Index löschen
            if (this.mActions.Any())
			{
				//bis zum Index müssen alle Aktionen erhalten bleiben
				this.mActions.RemoveRange(this.mCurrentIndex + 1, this.mActions.Count - 1 - this.mCurrentIndex);
			}
			this.mActions.Add(action);

			//teilweise löschen, wenn zu viele Aktionen enthalten sind
			if (this.mCapacity >= 0 && this.mActions.Count > this.mCapacity)
			{
				// The oldest action is dropped and mCurrentIndex stays the same, so it still
				// points at the new last action. Example: capacity 100 with 101 entries drops
				// entry 0, and index 100 becomes 99.
				this.mActions.RemoveAt(0);
			}
			else
			{
				//ansonsten den aktuellen Index erhöhen
				this.mCurrentIndex = this.mActions.Count - 1;
			}
		}

        /// <summary>
        /// Returns the action after the position and advances to it; null at the end.
        /// </summary>
        internal IVAction MoveNext()
		{
			//nicht vorhanden, der letzte Wert ist bereits ausgewählt
			//oder die Liste ist leer!
			if (this.mCurrentIndex + 1 >= this.mActions.Count)
				return null;

			this.mCurrentIndex++;
			return this.mActions[this.mCurrentIndex];
		}

	    /// <summary>
	    /// True while an action after the current position can be redone.
	    /// </summary>
	    internal bool HasNext
		{
			get
			{
                return this.mActions.Any() && (this.mCurrentIndex < this.mActions.Count - 1);
			}
		}

		/// <summary>
		/// Returns the action at the position and moves one back; the action to undo is the one at
		/// the position.
		/// </summary>
		internal IVAction MovePrevious()
		{
			//nicht vorhanden, der erste Wert ist bereits ausgewählt
			//oder die Liste ist leer!
			if(this.mActions.Count < this.mCurrentIndex)
				return null;

            IVAction retAction = this.mActions[this.mCurrentIndex];
			this.mCurrentIndex--;
			return retAction;
		}

        /// <summary>
        /// Undo is possible while the position is not before the first action.
        /// </summary>
        internal bool HasPrevious
		{
			get
			{
				return this.mActions.Any() && !(this.mCurrentIndex < 0);
			}
	    }

        /// <summary>
        /// Reverts the index step of a failed transaction: a failed execute moves back, a failed
        /// unexecute moves forward.
        /// </summary>
        internal void NotifyFailedTransaction(VTransaction.EnumOpDir dir)
        {
            switch (dir)
            {
                case VTransaction.EnumOpDir.Execute:
                   mCurrentIndex--;
                    break;
                case VTransaction.EnumOpDir.Unexecute:
                   mCurrentIndex++;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("dir");
                case VTransaction.EnumOpDir.Unspec:
                    break;
            }
        }

        internal void Clear()
		{
            this.mActions.Clear();
            // Same state as a new History: empty list, index -1, no saved mark.
            this.mCurrentIndex = -1;
			this.mSavedIndex = -1;
        }

        /// <summary>
        /// Assigning false leaves the mark unchanged; assigning true marks the current position as
        /// saved.
        /// </summary>
        internal bool IsModelInLastSavedState
        {
            get
            {
                return this.mCurrentIndex == this.mSavedIndex;
            }
            set
            {
                if (!value)
                    return;
                this.mSavedIndex = this.mCurrentIndex;
            }
        }
    }

    
    /// <summary>
    /// Records actions into a History and runs undo and redo; ActionIsExecuting rejects nested
    /// calls while an action runs.
    /// </summary>
    public class VActionManager
    {
		private readonly History mHistory;
        private IVAction mLastRecordedAction;

	    /// <summary>
        /// Ist true, wenn der Befehl Undo ausgeführt werden darf
        /// </summary>
        public bool CanUndo { get { return this.mHistory.HasPrevious; } }

        /// <summary>
        /// Ist true, wenn der Befehl Redo ausgeführt werden darf
        /// </summary>
        public bool CanRedo { get { return this.mHistory.HasNext; } }

        /// <summary>
        /// Ist true, wenn eine Action gerade ausgeführt wird.
        /// </summary>
        public bool ActionIsExecuting { get; private set; }

        /// <summary>
        /// Die Aktion, die gerade ausgeführt wird
        /// </summary>
        public IVAction CurrentAction { get; internal set; }

        /// <summary>
        /// Ist true, wenn gerade ein Transaktionssatz angelegt wird.
        /// </summary>
        public bool IsTransactionRecording { get; internal set; }

        public VActionManager() 
        {
	        this.mHistory = new History();
        }

        public VActionManager(int capacity)
        {
            mHistory = new History(capacity);
        }

        /// <summary>
        /// False when no history exists; assigning false does nothing.
        /// </summary>
        public bool IsModelInLastSavedState
        {
            get { return mHistory != null && mHistory.IsModelInLastSavedState; }
            set{
                if (!value || mHistory == null)
                    return;
                mHistory.IsModelInLastSavedState = true; 
            } 
        }

	    /// <summary>
        /// Protokolliert die übergebene Aktion
        /// </summary>
        /// <param name="action"></param>
        public void RecordAction(IVAction action)
        {
            RecordAction(action, true);
        }

	    /// <summary>
        /// Protokolliert die übergebene Aktion
        /// </summary>
        /// <param name="action"></param>
        /// <param name="execute">Gibt an, ob die Operation sofort ausgeführt wird.</param>
        public void RecordAction(IVAction action, bool execute)
        {
            //not required
            if (action == null)
                return;

            //Bisher aktuelles Kommando derart erweitern, dass es im Endeffekt zu einem Aktion wird.
            if (mLastRecordedAction != null && mLastRecordedAction.TryToMerge(action))
                return;

            var vActionBase = action as VActionBase;
            // Actions of type VActionBase with no changes are not recorded at all.
            if (vActionBase != null && !vActionBase.HasChanges)
                return;

            //parameter checks
            if (this.ActionIsExecuting)
                throw new VUndoRedoException("Action is being executed already");

            try
            {
                // While a transaction is recorded, actions go into that transaction instead of the
                // history and are not executed here.
                if (this.IsTransactionRecording && CurrentAction is VTransaction)
                {
                    //wenn in einer Transaktionsaufzeichnungsphase, so die Aktion lediglich zur aktuellen Transaktion
                    //hinzufügen.
                    ((VTransaction)CurrentAction).AddAction(action);
                }
                else
                {
                    // The action enters the history before it runs, so a failed Execute still
                    // leaves it recorded; the exception is wrapped.
                    this.mHistory.AppendAction(action);
                    mLastRecordedAction = action;
                    if (execute && action.CanExecute())
                    {
                        action.Execute();

                        var updateAspect = action as IUpdateGuiAspect;
                        if (updateAspect != null && updateAspect.UpdateGui != null)
                            updateAspect.UpdateGui();
                    }
                }

            }
            catch (Exception ex)
            {
                throw new VUndoRedoException("Error upon recording action", ex);
            }
        }
        /// <summary>
        /// Führt den Undo Befehl aus.
        /// </summary>
        public void Undo()
        {
            //für Exceptions: beim ersten try-Block ist die aktuelle Action noch nicht bekannt!
            string messageText = null;

            //parameter checks
            if (this.ActionIsExecuting)
                throw new VUndoRedoException("Action is being executed already");

            if (this.IsTransactionRecording)
                throw new VUndoRedoException("Cannot undo while a transaction is being recorded");

            try
            {
                try
                {
                    // Set before CanUndo is checked; the outer finally resets it even on the early
                    // return.
                    this.ActionIsExecuting = true;

                    if (!CanUndo)
                        return;

                    //Im ersten Schritt die aktuelle Action holen

                    IVAction action = this.mHistory.MovePrevious();
                    // An undone action takes no more merges.
                    mLastRecordedAction = null;

                    messageText = string.Format(CultureInfo.CurrentCulture, "Error upon undoing action {0}", action);

                    // CurrentAction is left set after the undo finishes.
                    this.CurrentAction = action;

                    //wenn eine Action vorhanden ist, so die zugehörigen Undo-Daten wiederherstellen;
                    //Wichtig: die aktuelle Action zeigt jetzt schon wieder auf die nächste Undo-Action
                    if(action != null && action.CanUnExecute())
                    {
                        action.UnExecute();
                        if (action is IUpdateGuiAspect && ((IUpdateGuiAspect)action).UpdateGui != null)
                            ((IUpdateGuiAspect)action).UpdateGui();
                    }
                }
                catch (Exception ex)
                {
                    // messageText is set once the action is known, so the message names it when
                    // possible.
                    if (messageText != null)
                        throw new VUndoRedoException(messageText, ex);
                    throw new VUndoRedoException("Error upon undoing action", ex);
                }
            }
            finally
            {
                this.ActionIsExecuting = false;
            }
        }
        /// <summary>
        /// Führt den Redo Befehl aus
        /// </summary>
        public void Redo()
        {
            //für Exceptions: beim ersten try-Block ist die aktuelle Action noch nicht bekannt!
            string messageText = null;

            //parameter checks
            if (this.ActionIsExecuting)
                throw new VUndoRedoException("Action is being executed already");

            if (this.IsTransactionRecording)
                throw new VUndoRedoException("Cannot redo while a transaction is being recorded");

            try
            {
                try
                {
                    // Unlike Undo, the flag is set only after the check, and the finally resets it
                    // in both cases.
                    if (!CanRedo)
                        return;

                    this.ActionIsExecuting = true;

                    //Im ersten Schritt die aktuelle Action holen
                    IVAction action = this.mHistory.MoveNext();

                    messageText = string.Format(CultureInfo.CurrentCulture, "Error upon redoing action {0}", action);

                    this.CurrentAction = action;

                    //wenn eine Action vorhanden ist, so die zugehörigen Undo-Daten wiederherstellen;
                    //Wichtig: die aktuelle Action zeigt jetzt schon wieder auf die nächste Undo-Action
                    if (action != null && action.CanExecute())
                    {
                        action.Execute();
                        if (action is IUpdateGuiAspect && ((IUpdateGuiAspect)action).UpdateGui != null)
                            ((IUpdateGuiAspect)action).UpdateGui();
                    }
                }
                catch (Exception ex)
                {
                    if(messageText != null)
                        throw new VUndoRedoException(messageText, ex);
                    throw new VUndoRedoException("Error upon redoing action", ex);
                }
            }
            finally
            {
                this.ActionIsExecuting = false;
            }
        }
        
        public void Clear()
		{
			// The last recorded action is dropped too, so the next action cannot merge into it.
			this.mHistory.Clear();
			mLastRecordedAction = null;
		}


        internal void NotifyFailedTransaction(VTransaction.EnumOpDir dir)
        {
            this.mHistory.NotifyFailedTransaction(dir);
        }
    }
}
