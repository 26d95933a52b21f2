/*
 * Leaves the XML unchanged by returning the input stream as output, so subclasses can work on each
 * deserialized model object through the inherited post-processing hook instead.
 */
using System.IO;

namespace Vector.Reusable.ModelFramework
{
	public abstract class ConvertVersion_PerObjectModification : ConvertVersion_NoChange
	{
		#region methods

		public override bool Convert(Stream inputXML, out Stream convertedXML, out string errors)
		{
			return this.Convert(inputXML, out convertedXML, out errors, null);
		}

		public override bool Convert(Stream inputXML, out Stream convertedXML, out string errors, string fileName)
		{
			errors = "";
			convertedXML = inputXML;
			return true;
		}
		#endregion
	}
}
