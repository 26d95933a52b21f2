using System;

namespace Vector.Reusable.UndoFramework.Core
{
	/// <summary>
	/// A type that can be executed or un-executed. All logic, state, and data is stored in the Action itself
	/// through the constructor. Those action classes should be managed by an ActionManager, which executes
	/// and un-executes those actions.
	/// </summary>
	public interface IVAction
	{
		/// <summary>
		/// Determines whether the execute method will change its object or not. Also the caller can avoid a
		/// snapshot of the object if this method returns false.
		/// </summary>
		bool CanExecute();

		/// <summary>
		/// Determines whether the Undo method will change its object or not. Also the caller can avoid a
		/// snapshot of the object if this method returns false.
		/// </summary>
		bool CanUnExecute();

		/// <summary>
		/// Execute redo action.
		/// </summary>
		void Execute();

		/// <summary>
		/// Execute undo action.
		/// </summary>
		void UnExecute();

		/// <summary>
		/// If this method returns true then the target action has merged the action given to this method as a
		/// parameter. Since actions are immutable and directly appended to the managers undo stack, the given
		/// action must be discarded. The managers undo stack contains the merged instance.
		/// </summary>
		bool TryToMerge(IVAction actionToMerge);
	} // IVAction
} // namespace Vector.Reusable.UndoFramework.Core
