namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Internal interface to model object sets; see derived class ModelObjectSet<T_ModelObject>
	/// </summary>
	internal interface IModelObjectSetInternal
	{
		/// <summary>
		/// Link callbacks must be set again after deserialization.
		/// </summary>
		void SetLinkInfos(int linkType);
		void InitLinkDeletedCallbacksOfContainedObjectsAfterDeserialization();
	} // IModelObjectSetInternal
} // namespace Vector.Reusable.ModelFramework
