using System;
using System.Collections.Generic;

namespace Vector.Reusable.UndoFramework.Extensions
{
	/// <summary>
	/// Undoable property change that stores old and new value and applies them through a setter
	/// delegate.
	/// </summary>
	public class VChangePropertyAction<T> : VActionUpdateGui
	{
		/// <summary>
		/// The old and new property values.
		/// </summary>
		private readonly T mNewValue, mOldValue;

		/// <summary>
		/// The action that actually changes the value in the property.
		/// </summary>
		private readonly Action<T> mChangeAction;

		/// <summary>
		/// Without an updateGui callback this action adds no GUI refresh.
		/// </summary>
		public VChangePropertyAction(T oldValue, T newValue, Action<T> changeAction)
			: base(null)
		{
			this.mOldValue = oldValue;
			this.mNewValue = newValue;
			this.mChangeAction = changeAction;
		}

		public VChangePropertyAction(T oldValue, T newValue, Action<T> changeAction, Action updateGui)
			: base(updateGui)
		{
			this.mOldValue = oldValue;
			this.mNewValue = newValue;
			this.mChangeAction = changeAction;
		}

		protected internal override void ExecuteCore()
		{
			// A null setter makes execute and undo do nothing instead of throwing.
			if(mChangeAction != null)
				this.mChangeAction(this.mNewValue);
		}

		protected internal override void UnExecuteCore()
		{
			if(mChangeAction != null)
				this.mChangeAction(this.mOldValue);
		}

		/// <summary>
		/// This action has changes only if the old and the new value differ.
		/// </summary>
		public override bool HasChanges
		{
			get
			{
				// Uses the default equality for T; for reference types without Equals override
				// this compares references, and two nulls mean no change.
				return !EqualityComparer<T>.Default.Equals(mOldValue, mNewValue);
			}
		}
	}
} // namespace Vector.Reusable.UndoFramework.Extensions
