/*
 * Base action whose Execute and UnExecute run the abstract core steps only when HasChanges is
 * true. HasChanges, CanExecute and CanUnExecute default to true, and TryToMerge rejects every
 * merge.
 */
using System;

namespace Vector.Reusable.UndoFramework.Core
{
	/// <summary>
	/// Base class for all action classes
	/// </summary>
	public abstract class VActionBase : IVAction
	{
		#region Abstract members

		protected internal abstract void ExecuteCore();
		protected internal abstract void UnExecuteCore();
		#endregion

		#region Virtual Properties & Methods
		public virtual Boolean HasChanges { get { return true; } }
		#endregion

		#region IIvAction Members

		public virtual Boolean CanExecute()
		{
			return true;
		}

		public virtual Boolean CanUnExecute()
		{
			return true;
		}

		/// <summary>
		/// Overriding HasChanges to return false turns both directions into no-ops.
		/// </summary>
		public void Execute()
		{
			if (HasChanges)
			{
				ExecuteCore();
			}
		}

		public void UnExecute()
		{
			if (HasChanges)
			{
				UnExecuteCore();
			}
		}

		public virtual Boolean TryToMerge(IVAction actionToMerge)
		{
			return false;
		}
		#endregion
	}
}
