using System.Linq;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Model observer non-generic interface. All publicly visible methods are created from the base class and called
	/// from the Model per ID.
	/// </summary>
	public interface IModelObserver
	{
		/// <summary>
		/// Full update notices; batching calls defer single updates until the next full update.
		/// </summary>
		void OnNotifyForceFullUpdate();
		void OnNotifyFullUpdateIsDoneOnNextIdle();
		void OnNotifyUpdatesDeferredUntilNextFullUpdate();
	}; // IModelObserver
} // namespace Vector.Reusable.ModelFramework
