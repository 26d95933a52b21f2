/*
 * Publishing side of the model observers: observers join through four register methods (ordinary,
 * prior, post, mapper) and leave through UnregisterModelObserver, while the Notify methods
 * announce property changes, deletions, creations and link changes.
 */
namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Model observers register here to publish model changes. Only one instance per type!
	/// In some sense, this interface is "non-generic".
	/// </summary>
	public interface IModelObserverSupport
	{
		void RegisterModelObserver(IModelObserver modelObserver);
		void RegisterPriorModelObserver(IModelObserver modelObserver);
		void RegisterPostModelObserver(IModelObserver modelObserver);
		void RegisterModelMapper(IModelObserver modelObserver);
		void UnregisterModelObserver(IModelObserver modelObserver);
		void NotifyPostPropChange(ModelObject modelObject);
		/// <summary>
		/// Overload with a modelMappersOnly flag; delete, create, link and unlink follow the same
		/// pattern, but NotifyObjectCreatedAndInitialized does not.
		/// </summary>
		void NotifyPostPropChange(ModelObject modelObject, bool modelMappersOnly);
		void NotifyObjectDeleted(ModelObject modelObject);
		void NotifyObjectDeleted(ModelObject modelObject, bool modelMappersOnly);
		void NotifyObjectCreated(ModelObject modelObject);        
		void NotifyObjectCreatedAndInitialized(ModelObject modelObject);
		void NotifyObjectCreated(ModelObject modelObject, bool modelMappersOnly);
		/// <summary>
		/// linkType is an int, so a model's EnumLinkType needs a cast; Parameter2Namespace, for
		/// example, passes as 3.
		/// </summary>
		void NotifyObjectLinked(ModelObject linkSource, ModelObject linkDestination, int linkType);
		void NotifyObjectLinked(ModelObject linkSource, ModelObject linkDestination, int linkType, bool modelMappersOnly);
		void NotifyObjectUnlinked(ModelObject linkSource, ModelObject linkDestination, int linkType);
		void NotifyObjectUnlinked(ModelObject linkSource, ModelObject linkDestination, int linkType, bool modelMappersOnly);
		void NotifyForceFullUpdate();
		void StopUpdatesAndForceFullUpdateOnNextIdle();
		void StopUpdatesUntilNextFullUpdate();
		bool FullUpdateComingOnNextIdle { get; }
	}; // IModelObserverSupport
} // namespace Vector.Reusable.ModelFramework
