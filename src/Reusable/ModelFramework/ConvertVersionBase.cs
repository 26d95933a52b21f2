/*
 * Abstract base for version converters. It declares both Convert overloads abstract and gives
 * PerformPostProcessingAfterDeSerialization an empty default, so subclasses override only the
 * parts they need.
 */
using System.IO;

namespace Vector.Reusable.ModelFramework
{
	public abstract class ConvertVersionBase : IConvertVersion
	{
		#region constants and fields
		/// <summary>
		/// These namespace URIs address elements of serialized model XML; for example, the file
		/// format version element is looked up under NS_MODEL_FRAMEWORK.
		/// </summary>
		public const string NS_MODEL_FRAMEWORK = "http://schemas.datacontract.org/2004/07/Vector.Reusable.ModelFramework";
		public const string NS_INSTANCES = "http://www.w3.org/2001/XMLSchema-instance";
		public const string NS_SERIALIZATION = "http://schemas.microsoft.com/2003/10/Serialization/";
		public const string NS_SYSTEM = "http://schemas.datacontract.org/2004/07/System";
		#endregion

		#region IConvertVersion members
		public abstract bool Convert(Stream inputXML, out Stream convertedXML, out string errors);
		public abstract bool Convert(Stream inputXML, out Stream convertedXML, out string errors, string fileName);

		public virtual void PerformPostProcessingAfterDeSerialization(ModelObject modelObject){
		}
		#endregion
	}
}
