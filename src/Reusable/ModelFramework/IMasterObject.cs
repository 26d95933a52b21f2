namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Optional, implemented by ModelObject classes that don't want to use the base class deletion support.
	/// </summary>
	public interface IMasterObject
	{
		/// <summary>
		/// For objects that handle their own deletion instead of the base class support.
		/// </summary>
		void ObjectDeletedFromMasterContainer();
		void SetMasterContainer(IMasterObjectContainer masterContainer);
		IMasterObjectContainer MasterContainer { get; }
		void DeleteFromMasterContainer();
	}
} // namespace Vector.Reusable.ModelFramework
