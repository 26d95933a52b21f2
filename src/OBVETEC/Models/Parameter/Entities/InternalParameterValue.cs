using System.Collections.Generic;
namespace Vector.OBVETEC.Models.Parameter.Entities
{
	/// <summary>
	/// Internal storage for parameter values.
	/// Internal storage for values of the whole model, only parameter
	/// values have this storage for themself...
	/// </summary>
	public struct InternalParameterValue
	{
		/// <summary>
		/// Signed integer storage. 64 bits (which is currently sufficient for all
		/// types, and we need it as unsigned integer because this is the storage for
		/// NMF and Diva).
		/// </summary>
		internal long mIntegerValue;

		/// <summary>
		/// Floating double storage.
		/// </summary>
		internal double mDoubleValue;

		/// <summary>
		/// String representation.
		/// </summary>
		internal string mStringValue;
		/// <summary>
		/// Raw byte data of a Data value.
		/// </summary>
		internal IList<byte> mDataValue;
	} // InternalParameterValue
} // namespace Vector.OBVETEC.Models.Parameter.Entities
