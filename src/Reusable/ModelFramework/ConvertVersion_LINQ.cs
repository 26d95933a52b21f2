/*
 * Converts one version step of model XML through an in-memory LINQ tree. Convert rewinds and
 * parses the input, then passes a document rooted at the old root to the subclass's
 * ModifyDocument. It then saves the result into a new MemoryStream.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Vector.Reusable.ModelFramework
{
	public abstract class ConvertVersion_LINQ : ConvertVersionBase
	{
		#region methods

		protected abstract bool ModifyDocument(XDocument xDocumentToModify, ref string errors, string fileName);

		public override bool Convert(Stream inputXML, out Stream convertedXML, out string errors)
		{
			return this.Convert(inputXML, out convertedXML, out errors, null);
		}

		public override bool Convert(Stream inputXML, out Stream convertedXML, out string errors, string fileName)
		{
			// If parsing, modification or writing fails, false is returned and convertedXML stays
			// null.
			convertedXML = null;
			errors = string.Empty;
			// Rewinding lets a stream already read by an earlier step be parsed from its start.
			inputXML.Seek(0, SeekOrigin.Begin);
			XDocument xDocument;
			StreamReader sr;
			try
			{
				sr = new StreamReader(inputXML);
				xDocument = XDocument.Load(XmlReader.Create(sr, new XmlReaderSettings { IgnoreWhitespace = true, DtdProcessing = DtdProcessing.Prohibit }));
			}
			catch (XmlException)
			{
				errors = "Error loading XDocument";
				return false;
			}
			var newXDocument = new XDocument(xDocument.Root);

			var ret = ModifyDocument(newXDocument, ref errors, fileName);
			if (!ret)
				return false;
			try
			{
				var sw = new MemoryStream();
				var writer = new StreamWriter(sw);
				newXDocument.Save(writer);
				// The new stream is not rewound here; the next converter or the deserializer seeks
				// to the start before reading.
				convertedXML = sw;
			}
			catch (System.Exception)
			{
				errors = "Error writing converted XML";
				return false;
			}
			return true;
		}
		#endregion
	}
}
