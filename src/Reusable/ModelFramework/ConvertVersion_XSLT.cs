/*
 * Converts model XML by applying a compiled XSLT stylesheet whose type is given at construction.
 * Convert calls Transform and turns any exception into a false result, with the exception message
 * as errors.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Vector.Reusable.ModelFramework
{
	public abstract class ConvertVersion_XSLT : IConvertVersion
	{
		private readonly Type mXsltTransformationClass;

		protected ConvertVersion_XSLT(Type xsltTransformationClass)
		{
			mXsltTransformationClass = xsltTransformationClass;
		}

		protected void Transform(Stream inputXML, out Stream transformedXML)
		{

			var transform = new XslCompiledTransform();
			// The stylesheet is loaded again on every call to Transform.
			transform.Load(mXsltTransformationClass);

			// The input is rewound because earlier reads may have moved it; the output is a new
			// MemoryStream left positioned at its end.
			inputXML.Seek(0, SeekOrigin.Begin);
			var myReader = new XmlTextReader(inputXML);
			myReader.DtdProcessing = DtdProcessing.Prohibit;
			myReader.XmlResolver = null;
			var arguments = new XsltArgumentList();
			transformedXML = new MemoryStream();
			transform.Transform(myReader, arguments, transformedXML);
		}

		public bool Convert(Stream inputXML, out Stream convertedXML, out string errors)
		{
			return Convert(inputXML, out convertedXML, out errors, null);
		}

		public bool Convert(Stream inputXML, out Stream convertedXML, out string errors, string fileName)
		{
			errors = string.Empty;
			convertedXML = null;
			try
			{
				this.Transform(inputXML, out convertedXML);
				return true;
			}
			catch (Exception e)
			{
				errors = e.Message;
				return false;
			}
		}
	}
}
