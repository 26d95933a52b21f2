/*
 * Base action with a settable UpdateGui callback, set by the constructor (null allowed);
 * VTransaction's UpdateGui getter combines these callbacks from its actions.
 */
using System;
using Vector.Reusable.UndoFramework.Core;

namespace Vector.Reusable.UndoFramework.Extensions
{
	public abstract class VActionUpdateGui : VActionBase, IUpdateGuiAspect
	{
		protected VActionUpdateGui(Action updateGui)
		{
			UpdateGui = updateGui;
		}
		#region IUpdateGuiAspect Members

		public Action UpdateGui { get; set; }

		#endregion
	}
} // namespace Vector.Reusable.UndoFramework.Extensions
