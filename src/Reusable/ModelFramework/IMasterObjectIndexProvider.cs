using System.Linq;

namespace Vector.Reusable.ModelFramework
{
	// this interface is implemented by ModelObjects to allow the master object container (derived from GenericObjectCollection) 
	// to use a separate identifier
	interface IMasterObjectIndexProvider
	{
		/// <summary>
		/// Lets the master collection index objects by an identifier other than its own.
		/// </summary>
		int IndexOfMasterObject(ModelObject modelObject);
	}
} // namespace Vector.Reusable.ModelFramework
