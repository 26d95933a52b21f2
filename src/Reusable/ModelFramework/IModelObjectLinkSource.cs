namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Implemented by containers which can hold objects of Links (forward to IModelObject, see the ModelObjectList).
	/// </summary>
	public interface IModelObjectLinkSource
	{
		/// <summary>
		/// Called when an object this container links to was deleted.
		/// </summary>
		void LinkedObjectDeleted(ModelObject linkDestination);
	}; // IModelObjectLinkSource
} // namespace Vector.Reusable.ModelFramework
