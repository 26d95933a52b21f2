using System.Linq;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Implemented by ModelObjectCollection (derived from GenericObjectCollection).
	/// </summary>
	public interface IMasterObjectContainer
	{
		/// <summary>
		/// Called to have the container delete the given master object.
		/// </summary>
		void MustDeleteMasterObject(ModelObject modelObject);
		Model InternalModel { get; }
	} // IMasterObjectContainer
} // namespace Vector.Reusable.ModelFramework
