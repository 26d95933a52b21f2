/*
 * Tests for reading data-contract files written in an older file format. VersionedModel reports
 * version 2 and supplies RenameNameToTitle for version-1 input. The test saves a model and reads
 * it back unchanged, then edits the XML to look like version 1. It checks that the converter
 * renamed the elements and post-processed the item.
 */
using System.Runtime.Serialization;
using System.Xml.Linq;
using Vector.Reusable.ModelFramework;
using Xunit;

namespace Vector.Tests.Versioned
{
    /// <summary>
    /// A model at file-format version 2; version 1 files named the item's title "Name".
    /// </summary>
    [DataContract(Name = "VersionedModel")]
    public class VersionedModel : SerializableModel
    {
        /// <summary>
        /// The root item is serialized under the name "Root" and marked as the model root.
        /// </summary>
        [DataMember(Name = "Root")]
        [ModelRoot]
        private VersionedItem mRoot;

        public VersionedItem Root
        {
            get { return mRoot; }
        }

        public VersionedItem CreateRoot()
        {
            mRoot = new VersionedItem();
            // Links the new item to this model, as a loaded root is linked through InternalModel.
            mRoot.SetMasterContainer(this);
            return mRoot;
        }

        protected override int CurrentVersion
        {
            get { return 2; }
        }

        protected override IConvertVersion GetVersionConverterForVersion(int version)
        {
            // Only version 1 has a converter, and every other version gets null.
            return version == 1 ? new RenameNameToTitle() : null;
        }

        protected override void DoDisposeModel()
        {
        }

        public override IModelHierarchyWalker ModelHierarchyWalker
        {
            get { return null; }
        }
    }

    [DataContract(Name = "VersionedItem")]
    public class VersionedItem : ModelObject
    {
        [DataMember(Name = "Title")]
        public string Title;
    }

    public class RenameNameToTitle : ConvertVersion_LINQ
    {
        protected override bool ModifyDocument(XDocument xDocumentToModify, ref string errors, string fileName)
        {
            // Renames every Name element in the data-contract namespace to Title. Returning true
            // reports success.
            foreach (var element in xDocumentToModify.Descendants(XName.Get("Name", VersionConverterTests.Namespace)))
            {
                element.Name = XName.Get("Title", VersionConverterTests.Namespace);
            }
            return true;
        }

        public override void PerformPostProcessingAfterDeSerialization(ModelObject modelObject)
        {
            var item = modelObject as VersionedItem;
            if (item != null)
            {
                // Appending a suffix lets the test tell that post-processing ran, so "first"
                // becomes "first (converted)".
                item.Title += " (converted)";
            }
        }
    }

    public class VersionConverterTests
    {
        /// <summary>
        /// This is the default DataContractSerializer namespace for types in the
        /// Vector.Tests.Versioned CLR namespace.
        /// </summary>
        internal const string Namespace = "http://schemas.datacontract.org/2004/07/Vector.Tests.Versioned";

        [Fact]
        public void ReadFromDataContract_ConvertsOlderVersionsThroughTheConverterChain()
        {
            var model = new VersionedModel();
            model.CreateRoot().Title = "first";
            // A leading byte order mark is trimmed so XDocument.Parse accepts the text.
            var document = XDocument.Parse(model.WriteAsDataContract<VersionedModel>(typeof(VersionedModel).Assembly).TrimStart((char)0xFEFF));

            var current = new VersionedModel();
            Assert.True(current.ReadFromDataContract<VersionedModel>(document.ToString(), typeof(VersionedModel).Assembly));
            Assert.Equal("first", current.Root.Title);
            Assert.Same(current, current.Root.InternalModel);

            // Setting the version to 1 and renaming Title back to Name makes the document look
            // like a version-1 file.
            document.Root.Element(XName.Get("FileFormatVersion", ConvertVersionBase.NS_MODEL_FRAMEWORK)).Value = "1";
            foreach (var element in document.Descendants(XName.Get("Title", Namespace)))
            {
                element.Name = XName.Get("Name", Namespace);
            }
            var converted = new VersionedModel();
            Assert.True(converted.ReadFromDataContract<VersionedModel>(document.ToString(), typeof(VersionedModel).Assembly));
            // The title survives the rename, and the suffix shows the post-processing step was
            // applied.
            Assert.Equal("first (converted)", converted.Root.Title);
        }
    }
}
