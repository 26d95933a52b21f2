using System;
using System.IO;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// IConvertVersion is implemented by converter classes that convert models with different version strings.
	/// </summary>
	public interface IConvertVersion
	{
		/// <summary>
		/// Converts inputXML (a serialized model with an old version) and creates the convertedXML
		/// (serialized model with new model version). All errors are returned as 
		/// strings; if no errors occurred, an empty string is returned.
		/// </summary>
		bool Convert(Stream inputXML, out Stream convertedXML, out string errors);

		/// <summary>
		/// Same as above, but the filename is usually included in error messages.
		/// </summary>
		bool Convert(Stream inputXML, out Stream convertedXML, out string errors, string fileName);
	}; // IConvertVersion interface
} // namespace Vector.Reusable.ModelFramework
