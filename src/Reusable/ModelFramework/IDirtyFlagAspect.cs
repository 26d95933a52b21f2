using System;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Optional, implemented by classes which require insertion/extractions tests for their internal dirty flag(s).
	/// In the C++ MPC, each class could implement its own dirtyflag strategy.
	/// </summary>
	public interface IDirtyFlagAspect
	{
		/// <summary>
		/// Separate events for a changed dirty state and for a change of model content.
		/// </summary>
		event EventHandler DirtyFlagChanged;
		event EventHandler ModelChanged;
		bool IsDirty { get; }
		void SetDirtyFlag();    
		void ResetDirtyFlag();
	}; // IDirtyFlagAspect
} // namespace Vector.Reusable.ModelFramework
