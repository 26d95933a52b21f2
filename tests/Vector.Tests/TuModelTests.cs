/*
 * Checks the TU model. It loads TU.xml under both the VariantProperty and the ControlVariable
 * element names, writes it back unchanged, finds values by guid and builds the same content with
 * the TU ModelObjectFactory. It also merges a TU model into a project model and writes, reads and
 * clones models as data contracts, including the FileFormatVersion check. The TU factory is
 * aliased as TUFactory because the project factory has the same name. Project text is loaded and
 * written through ProjectModelTests.Load and Write, and each merge test compares the source
 * project with its text afterwards to show the merge did not change it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel;
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Persistency;
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Visitors;
using Vector.Reusable.ModelFramework;
using Xunit;
using TUFactory = Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.ModelObjectFactory;

namespace Vector.Tests
{
    public class TuModelTests
    {
        private static string TuText()
        {
            return ParameterFileTests.DataText("TU.xml");
        }

        /// <summary>
        /// Asserts that loading succeeds, so a bad fixture fails here; Write turns CRLF into "\n"
        /// for text comparison.
        /// </summary>
        private static TUModel Load(string text)
        {
            var model = new TUModel();
            Assert.True(new ModelReader(model).LoadFromString(text));
            return model;
        }

        private static string Write(TUModel model)
        {
            return new ModelWriter(model).WriteToString().Replace("\r\n", "\n");
        }

        [Fact]
        public void LoadControlVariableTUModel_ReadsBothRootNames()
        {
            var model = new TUModel();
            Assert.True(new ModelReader(model).LoadControlVariableTUModel(ParameterFileTests.DataFile("TU.xml")));
            Assert.False(model.IsDirty);
            var reference = model.TUControlVariableValues.ControlVariableRefs.Single();
            Assert.Equal("Engine::Mode", reference.FullyQualifiedName);
            Assert.True(reference.Modifiable);
            // The start value is the same object as the reference's only value.
            Assert.Same(reference.ControlVariableValues.Single(), reference.TUStartValue);
            Assert.Equal(5, reference.TUStartValue.IntegerValue);
            Assert.Equal("tufile", reference.TUStartValue.ParameterFileDependencies.Single().ParameterFileKey);
            Assert.Equal("B::q", model.TUControlVariableValues.ModifiableParameters.Single().FullyQualifiedName);

            // Rewrites the fixture to the ControlVariable element names; writing the loaded model
            // yields the original text, so the writer emits the VariantProperty names whichever
            // form was read.
            var newNames = TuText().Replace("TUVariantPropertyModel", "TUControlVariableModel").Replace("TUVariantPropertyValues", "TUControlVariableValues")
                .Replace("VariantPropertyRefs", "ControlVariableRefs").Replace("<VariantProperty>", "<ControlVariable>").Replace("</VariantProperty>", "</ControlVariable>");
            var renamed = new TUModel();
            Assert.True(new ModelReader(renamed).LoadControlVariableTUModelFromString(newNames));
            Assert.Equal(TuText(), Write(renamed));

            // A wrong root, an unclosed element and a missing file all make loading return false
            // rather than throw.
            Assert.False(new ModelReader(new TUModel()).LoadFromString("<Other />"));
            Assert.False(new ModelReader(new TUModel()).LoadFromString("<TUVariantPropertyModel>"));
            Assert.False(new ModelReader(new TUModel()).LoadFromFile(ParameterFileTests.DataFile("Missing.xml")));
        }

        [Fact]
        public void Writer_WritesTheLoadedModelBack_AndVisitorsFindValues()
        {
            var model = Load(TuText());
            Assert.Equal(TuText(), Write(model));
            Assert.Equal(TuText(), new ModelWriter(model).WriteControlVariableTUModelToString().Replace("\r\n", "\n"));
            var path = Path.GetTempFileName();
            try
            {
                Assert.True(new ModelWriter(model).WriteControlVariableTUModel(path));
                // WriteToFile must succeed over the file just written by
                // WriteControlVariableTUModel.
                Assert.True(new ModelWriter(model).WriteToFile(path));
                var reread = new TUModel();
                Assert.True(new ModelReader(reread).LoadFromFile(path));
                Assert.Equal(TuText(), Write(reread));
            }
            finally
            {
                File.Delete(path);
            }

            // tu-5 is the guid of the single value under Engine::Mode.
            var finder = new ReferenceFinder("tu-5");
            finder.VisitTUModel(model);
            Assert.Same(model.TUControlVariableValues.ControlVariableRefs[0].ControlVariableValues[0], finder.Reference);

            // Resolving references also visits a missing start value.
            model.TUControlVariableValues.ControlVariableRefs[0].TUStartValue = null;
            // After the start value is cleared, the finder with ResolveReferences on still finds
            // the value through the value list.
            finder = new ReferenceFinder("tu-5") { ResolveReferences = true };
            finder.VisitTUModel(model);
            Assert.Same(model.TUControlVariableValues.ControlVariableRefs[0].ControlVariableValues[0], finder.Reference);

            // NaN marks a double that is not set; the integer keeps its value.
            var value = model.TUControlVariableValues.ControlVariableRefs[0].ControlVariableValues[0];
            value.DoubleValue = double.NaN;
            Assert.True(double.IsNaN(value.DoubleValue));
            Assert.Equal(5, value.IntegerValue);
        }

        [Fact]
        public void ModelObjectFactory_BuildsTheSameModelInCode()
        {
            var model = new TUModel();
            var values = model.CreateTUControlVariableValues();
            // Every name, guid and key set here must match TU.xml exactly, since the result is
            // compared with it as text.
            var reference = TUFactory.CreateControlVariableRef(values);
            reference.FullyQualifiedName = "Engine::Mode";
            reference.Modifiable = true;
            var value = TUFactory.CreateControlVariableValue(reference, v => { v.PersistencyGuid = "tu-5"; v.IntegerValue = 5; });
            TUFactory.CreateParameterFileDependency(value).ParameterFileKey = "tufile";
            reference.TUStartValue = value;
            var parameter = TUFactory.CreateParameterRef(values);
            parameter.FullyQualifiedName = "B::q";
            parameter.Modifiable = true;
            Assert.Equal(TuText(), Write(model));
        }

        [Fact]
        public void GetMergedProjectModel_TakesTheTUSettings_AndLeavesTheProjectUntouched()
        {
            var project = ProjectModelTests.Load(ParameterFileTests.DataText("Project.xml"));
            // The merge returns a separate model, and the next assert shows the project's own text
            // is unchanged.
            var merged = project.GetMergedProjectModel(Load(TuText()));

            Assert.Equal(ParameterFileTests.DataText("Project.xml"), ProjectModelTests.Write(project));
            var mode = merged.ProjectControlVariables.ControlVariables[0];
            Assert.True(mode.Modifiable);
            // The TU value 5 equals neither predefined value 1 nor 2, so it is appended third,
            // becomes the start value with TUStartValueRef tu-5 and keeps its tufile dependency.
            Assert.Equal(new[] { 1, 2, 5 }, mode.PreDefinedValues.Select(v => v.IntegerValue));
            Assert.Same(mode.PreDefinedValues[2], mode.TUStartValue);
            Assert.Equal("tu-5", mode.TUStartValueRef);
            Assert.Equal("tufile", mode.PreDefinedValues[2].ParameterFileDependencies.Single().ParameterFileKey);
            // The TU's modifiable parameters replace the project's, so A::p is gone and only B::q
            // remains.
            Assert.Equal(new[] { "B::q" }, merged.ProjectControlVariables.ModifiableParameters.Select(p => p.FullyQualifiedName));
            // The merged model is written like any other.
            Assert.Contains("<TUStartValueRef>tu-5</TUStartValueRef>", ProjectModelTests.Write(merged));
        }

        [Fact]
        public void GetMergedProjectModel_ReusesAnEqualValue_AndSkipsUnknownVariables()
        {
            var project = ProjectModelTests.Load(ParameterFileTests.DataText("Project.xml"));
            // The TU value is changed to 1, which equals mode-1, so no value is appended; mode-1
            // becomes the start value and gains tufile after its own file1.
            var tu = Load(TuText().Replace("<IntegerValue>5</IntegerValue>", "<IntegerValue>1</IntegerValue>"));
            var mode = project.GetMergedProjectModel(tu).ProjectControlVariables.ControlVariables[0];
            Assert.Equal(new[] { 1, 2 }, mode.PreDefinedValues.Select(v => v.IntegerValue));
            Assert.Equal("mode-1", mode.TUStartValue.PersistencyGuid);
            Assert.Equal(new[] { "file1", "tufile" }, mode.PreDefinedValues[0].ParameterFileDependencies.Select(d => d.ParameterFileKey));

            // An unknown variable name leaves every variable as it was; only the modifiable
            // parameter list changes, as the expected text shows.
            var unknown = Load(TuText().Replace("Engine::Mode", "Engine::Other"));
            Assert.Equal(ParameterFileTests.DataText("Project.xml").Replace("<ModifiableParameters>\n      <Parameter>\n        <FullyQualifiedName>A::p</FullyQualifiedName>", "<ModifiableParameters>\n      <Parameter>\n        <FullyQualifiedName>B::q</FullyQualifiedName>"),
                ProjectModelTests.Write(project.GetMergedProjectModel(unknown)));

            // An empty TU model changes nothing at all, not even the parameter list.
            Assert.Equal(ParameterFileTests.DataText("Project.xml"), ProjectModelTests.Write(project.GetMergedProjectModel(new TUModel())));

            // A data value without bytes is taken over as such.
            var data = ProjectModelTests.Load(ParameterFileTests.DataText("Project.xml"));
            // Every predefined value now holds the byte 1; the TU value has no bytes, matches none
            // of them, and is taken over with DataValue null.
            data.ProjectControlVariables.ControlVariables[0].ValueType = EnumControlVariableValueType.Data;
            data.ProjectControlVariables.ControlVariables[0].PreDefinedValues.ToList().ForEach(v => v.DataValue = new List<byte> { 1 });
            var merged = data.GetMergedProjectModel(Load(TuText())).ProjectControlVariables.ControlVariables[0];
            Assert.Null(merged.TUStartValue.DataValue);
            Assert.Equal("tu-5", merged.TUStartValueRef);
        }

        [Fact]
        public void DataContract_WriteReadAndClone_KeepObjectsLinksAndSets()
        {
            var project = ProjectModelTests.Load(ParameterFileTests.DataText("Project.xml"));
            // The model is written as a data contract and read back into a new model; the assembly
            // argument is passed to both calls.
            var contract = project.WriteAsDataContract<ProjectModel>(typeof(ProjectModel).Assembly);
            var read = new ProjectModel();
            Assert.True(read.ReadFromDataContract<ProjectModel>(contract, typeof(ProjectModel).Assembly));
            Assert.Equal(ParameterFileTests.DataText("Project.xml"), ProjectModelTests.Write(read));

            // The read objects are wired to the new model: containers, parents and link callbacks.
            var mode = read.ProjectControlVariables.ControlVariables[0];
            Assert.Same(read, mode.ProjectModel);
            Assert.Same(mode, mode.PreDefinedValues[0].Parent);
            Assert.Same(mode, mode.Min.Parent);
            var fast = read.ProjectControlVariables.ControlVariables[1].PreDefinedValues[0];
            // Deleting fast clears the link in mode value 1, and deleting mode value 2 clears the
            // start value, so link callbacks work on the read objects.
            fast.Delete();
            Assert.Empty(mode.PreDefinedValues[0].ImplyingValues);
            mode.PreDefinedValues[1].Delete();
            Assert.Null(mode.TUStartValue);
            // The source project's text is unaffected by the deletions in the read copy.
            Assert.Equal(ParameterFileTests.DataText("Project.xml"), ProjectModelTests.Write(project));

            var tu = Load(TuText());
            // The clone holds its own objects, whose model back-pointer refers to the clone.
            var clone = tu.CloneModel<TUModel>(typeof(TUModel).Assembly);
            Assert.Equal(TuText(), Write(clone));
            Assert.NotSame(tu.TUControlVariableValues, clone.TUControlVariableValues);
            Assert.Same(clone, clone.TUControlVariableValues.ControlVariableRefs[0].TUModel);
        }

        private static string SetVersion(string contract, int version)
        {
            // A leading U+FEFF byte order mark character is trimmed before parsing; the version
            // element is looked up in the model framework namespace under the root.
            var document = XDocument.Parse(contract.TrimStart((char)0xFEFF));
            document.Root.Element(XName.Get("FileFormatVersion", ConvertVersionBase.NS_MODEL_FRAMEWORK)).Value = version.ToString();
            return document.ToString();
        }

        [Fact]
        public void DataContract_RefusesNewerVersions_AndPassesOlderOnes()
        {
            var project = ProjectModelTests.Load(ParameterFileTests.DataText("Project.xml"));
            var contract = project.WriteAsDataContract<ProjectModel>(typeof(ProjectModel).Assembly);
            Assert.Contains("<FileFormatVersion", contract);
            // A contract with version 4 is refused, while version 1 is read and gives the same
            // text as the source.
            Assert.False(new ProjectModel().ReadFromDataContract<ProjectModel>(SetVersion(contract, 4), typeof(ProjectModel).Assembly));
            var older = new ProjectModel();
            Assert.True(older.ReadFromDataContract<ProjectModel>(SetVersion(contract, 1), typeof(ProjectModel).Assembly));
            Assert.Equal(ParameterFileTests.DataText("Project.xml"), ProjectModelTests.Write(older));
        }
    }
}
