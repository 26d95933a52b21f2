namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Observer interface towards the model. Model listeners are multithreading-aware.
	/// </summary>
	public interface IModelObserver<in T_ModelObject> : IModelObserver
	{
		/// <summary>
		/// Contravariant T lets an observer of a base type handle notifications for derived
		/// objects.
		/// </summary>
		void OnNotifyPostPropChange(T_ModelObject modelObject);
		void OnNotifyObjectDeleted(T_ModelObject modelObject);
		void OnNotifyObjectCreated(T_ModelObject modelObject);
		/// <summary>
		/// Only the link source is typed; the destination is any ModelObject.
		/// </summary>
		void OnNotifyObjectLinked(T_ModelObject linkSource, ModelObject linkDestination, int linkType);        
		void OnNotifyObjectUnlinked(T_ModelObject linkSource, ModelObject linkDestination, int linkType);       
	}; // IModelObserver<T_ModelObject>
} // namespace Vector.Reusable.ModelFramework
