using System;

namespace Vector.Reusable.UndoFramework.Extensions
{
	/// <summary>
	/// Lets actions and transactions supply a GUI refresh callback after execute or undo.
	/// </summary>
	public interface IUpdateGuiAspect
	{
		/// <summary>
		/// Called after any update on action manager level.
		/// </summary>
		Action UpdateGui { get; set; }
	} // IUpdateGuiAspect
} // namespace Vector.Reusable.UndoFramework.Extensions
