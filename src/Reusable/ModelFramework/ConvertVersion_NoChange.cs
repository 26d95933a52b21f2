/*
 * Pass-through converter: both Convert overloads succeed with empty errors and hand back the input
 * stream itself as the output.
 */
using System.IO;

namespace Vector.Reusable.ModelFramework
{
	public class ConvertVersion_NoChange : ConvertVersionBase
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
