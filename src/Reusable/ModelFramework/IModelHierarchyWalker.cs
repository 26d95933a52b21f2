/*
 * Declares one call per model notification kind, each aimed at a single given observer; the link
 * variants carry source, destination and an int link type, matching IModelObserver<T>'s OnNotify
 * callbacks.
 */
namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Supports the walker 
	/// </summary>
	public interface IModelHierarchyWalker
	{
		void UnregisterModelObserver(IModelObserver modelObserver);
		void CallPostPropChange(IModelObserver modelObserver, ModelObject modelObject);
		void CallPostDelete(IModelObserver modelObserver, ModelObject modelObject);
		void CallObjectCreated(IModelObserver modelObserver, ModelObject modelObject);
		void CallObjectLinked(IModelObserver modelObserver, ModelObject linkSource, ModelObject linkDestination, int linkType);
		void CallObjectUnlinked(IModelObserver modelObserver, ModelObject linkSource, ModelObject linkDestination, int linkType);
	}; // IModelHierarchyWalker
} // namespace Vector.Reusable.ModelFramework
