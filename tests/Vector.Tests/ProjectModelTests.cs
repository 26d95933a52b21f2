/*
 * Checks the control variable project model from end to end. It reads the Project.xml test data
 * into a ProjectModel and writes it back unchanged, rejects broken input, and resolves value
 * references by guid in file format versions 2 and 3. It also walks the model with visitors,
 * builds the same content through ModelObjectFactory, and checks the error texts
 * ProjectModelValidator reports. Load and Write are shared helpers that TuModelTests also uses.
 * Most validator tests start from BuildProject, change one aspect and compare Findings, so both
 * the order and the count of error texts are fixed here.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Persistency;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Validation;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Visitors;
using Xunit;

namespace Vector.Tests
{
    public class ProjectModelTests
    {
        /// <summary>
        /// Asserts that loading succeeds, so a parse failure stops the test at this point rather
        /// than showing up later as a null or count mismatch; internal so TuModelTests can load
        /// project text too.
        /// </summary>
        internal static ProjectModel Load(string text)
        {
            var model = new ProjectModel();
            Assert.True(new ModelReader(model).LoadFromString(text));
            return model;
        }

        internal static string Write(ProjectModel model)
        {
            // The writer's CRLF line endings become "\n" so the output can be compared with the
            // test data text whatever newline the writer uses.
            return new ModelWriter(model).WriteToString().Replace("\r\n", "\n");
        }

        private static string ProjectText()
        {
            return ParameterFileTests.DataText("Project.xml");
        }

        private static ControlVariable Variable(ProjectModel model, int index)
        {
            // In both the test data and BuildProject, index 0 is the Mode variable and index 1 is
            // Speed.
            return model.ProjectControlVariables.ControlVariables[index];
        }

        [Fact]
        public void LoadControlVariableProjectModel_ReadsTheWholeModel()
        {
            var model = new ProjectModel();
            // Loads from a file path; a freshly loaded model must not be marked dirty.
            Assert.True(new ModelReader(model).LoadControlVariableProjectModel(ParameterFileTests.DataFile("Project.xml")));
            Assert.False(model.IsDirty);

            var mode = Variable(model, 0);
            Assert.Equal("Engine::Mode", mode.FullyQualifiedName);
            Assert.Equal(EnumControlVariableValueType.Integer, mode.ValueType);
            Assert.Equal("the mode", mode.Info);
            Assert.Equal(new[] { 1, 2 }, mode.PreDefinedValues.Select(v => v.IntegerValue));
            // Of the two predefined values 1 and 2, only the second carries the hex flag.
            Assert.True(mode.PreDefinedValues[1].IsHexValue);
            Assert.Equal("file1", mode.PreDefinedValues[0].ParameterFileDependencies.Single().ParameterFileKey);
            // Assert.Same: the start value reference is resolved to the predefined value object
            // itself, not an equal copy.
            Assert.Same(mode.PreDefinedValues[1], mode.TUStartValue);
            Assert.Equal(new[] { 0, 10 }, new[] { mode.Min.IntegerValue, mode.Max.IntegerValue });
            Assert.Equal(1, mode.PossibleValues.Single().IntegerValue);
            Assert.Equal("One", mode.ValueTable.GetEntryByIntegerValue(1).Text);

            var fast = Variable(model, 1).PreDefinedValues.Single();
            Assert.Equal("fast", fast.StringValue);
            // The implication is stored in both directions: mode value 1 lists fast as implying,
            // and fast lists mode value 1 as a value it depends on.
            Assert.Same(fast, mode.PreDefinedValues[0].ImplyingValues.Single());
            Assert.Same(mode.PreDefinedValues[0], fast.DependentOnValues.Single());
            Assert.Equal(new[] { "A::p" }, model.ProjectControlVariables.ModifiableParameters.Select(p => p.FullyQualifiedName));
        }

        [Fact]
        public void Writer_WritesTheLoadedModelBack()
        {
            var model = Load(ProjectText());
            // The round trip must reproduce the source text exactly through both WriteToString and
            // WriteControlVariableProjectModelToString.
            Assert.Equal(ProjectText(), Write(model));
            Assert.Equal(ProjectText(), new ModelWriter(model).WriteControlVariableProjectModelToString().Replace("\r\n", "\n"));

            // The finally block deletes the temp file even when an assert in the try fails.
            var path = Path.GetTempFileName();
            try
            {
                Assert.True(new ModelWriter(model).WriteControlVariableProjectModel(path));
                var reread = new ProjectModel();
                Assert.True(new ModelReader(reread).LoadFromFile(path));
                Assert.Equal(ProjectText(), Write(reread));
                // Writing to a path that already holds a file must also succeed.
                Assert.True(new ModelWriter(reread).WriteToFile(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// The cases are a wrong root element, an unclosed root (malformed XML), a missing
        /// FileFormatVersion and a version that is not a number; each must make loading return
        /// false.
        /// </summary>
        [Theory]
        [InlineData("<Other><FileFormatVersion>3</FileFormatVersion></Other>")]
        [InlineData("<ProjectVariantPropertyModel><FileFormatVersion>3</FileFormatVersion>")]
        [InlineData("<ProjectVariantPropertyModel><ProjectVariantProperties /></ProjectVariantPropertyModel>")]
        [InlineData("<ProjectVariantPropertyModel><FileFormatVersion>x</FileFormatVersion><ProjectVariantProperties /></ProjectVariantPropertyModel>")]
        public void Reader_RejectsOtherRootsAndBrokenFiles(string text)
        {
            Assert.False(new ModelReader(new ProjectModel()).LoadFromString(text));
        }

        [Fact]
        public void Reader_ResolvesReferencesByGuid_InBothFileVersions()
        {
            // A reference to an unknown guid is left unresolved.
            var unknown = Load(ProjectText().Replace("<VariantPropertyValueRef>speed-fast</VariantPropertyValueRef>", "<VariantPropertyValueRef>nothing</VariantPropertyValueRef>"));
            // Only this one reference is changed, and since its guid matches no value, the list
            // stays empty instead of loading failing.
            Assert.Empty(Variable(unknown, 0).PreDefinedValues[0].ImplyingValues);

            // Version 2 files hold the two directions the other way round.
            var old = Load(ProjectText().Replace("<FileFormatVersion>3</FileFormatVersion>", "<FileFormatVersion>2</FileFormatVersion>"));
            // With version 2 the same XML makes fast a value that mode value 1 depends on, the
            // reverse of what the version 3 load in the first test gives.
            var fast = Variable(old, 1).PreDefinedValues[0];
            Assert.Same(fast, Variable(old, 0).PreDefinedValues[0].DependentOnValues.Single());
            Assert.Same(Variable(old, 0).PreDefinedValues[0], fast.ImplyingValues.Single());

            // Inserts two Data elements after the string value; they are read as the byte sequence
            // 1, 255, and 255, the top of the byte range, is written out again.
            var data = Load(ProjectText().Replace("<StringValue>fast</StringValue>", "<StringValue>fast</StringValue><DataValue><Data>1</Data><Data>255</Data></DataValue>"));
            Assert.Equal(new byte[] { 1, 255 }, Variable(data, 1).PreDefinedValues[0].DataValue);
            Assert.Contains("<Data>255</Data>", Write(data));
        }

        [Fact]
        public void Visitors_WalkTheModelInOrder_AndFindValuesByGuid()
        {
            var model = Load(ProjectText());
            // Pre-visits come in document order, each variable followed by its predefined values:
            // Mode, 1, 2, Speed, fast.
            var visitor = new RecordingVisitor();
            visitor.VisitProjectModel(model);
            Assert.Equal(new[] { "Mode", "1", "2", "Speed", "fast" }, visitor.Visited);

            // With VisitChildren false not even the variables are pre-visited, so the switch takes
            // effect below the model level.
            visitor = new RecordingVisitor { VisitChildren = false };
            visitor.VisitProjectModel(model);
            Assert.Empty(visitor.Visited);

            // The finder keeps the object whose persistency guid matches; with no match, Reference
            // stays null.
            var finder = new ReferenceFinder("speed-fast");
            finder.VisitProjectModel(model);
            Assert.Same(Variable(model, 1).PreDefinedValues[0], finder.Reference);
            finder = new ReferenceFinder("none");
            finder.VisitProjectModel(model);
            Assert.Null(finder.Reference);

            // Resolving references also visits the missing start value of Speed.
            finder = new ReferenceFinder("speed-fast") { ResolveReferences = true };
            // With ResolveReferences on, the finder still reports the same fast value.
            finder.VisitProjectModel(model);
            Assert.Same(Variable(model, 1).PreDefinedValues[0], finder.Reference);
        }

        /// <summary>
        /// Records variable names and value texts in the order the base visitor pre-visits them.
        /// </summary>
        private class RecordingVisitor : ModelVisitor
        {
            public readonly List<string> Visited = new List<string>();

            protected override void PreVisitControlVariable(ControlVariable item)
            {
                Visited.Add(item.Name);
            }

            protected override void PreVisitControlVariableValue(ControlVariableValue item)
            {
                // A value whose IntegerValue is 0 is recorded by its StringValue, so "fast"
                // (integer 0) appears as text while mode values 1 and 2 appear as numbers.
                Visited.Add(item.IntegerValue != 0 ? item.IntegerValue.ToString() : item.StringValue);
            }
        }

        /// <summary>
        /// Builds the content of Data/Project.xml through the factory.
        /// </summary>
        internal static ProjectModel BuildProject()
        {
            var model = new ProjectModel();
            var root = model.CreateProjectControlVariables();
            var mode = ModelObjectFactory.CreateVariantProperty(root, "Mode");
            mode.Namespace = "Engine";
            mode.ValueType = EnumControlVariableValueType.Integer;
            mode.Info = "the mode";
            // The guids mode-1, mode-2 and speed-fast must equal those in Project.xml, because the
            // result is compared as text and other tests look them up.
            var one = ModelObjectFactory.CreatePreDefinedValue(mode, v => { v.PersistencyGuid = "mode-1"; v.IntegerValue = 1; });
            var two = ModelObjectFactory.CreatePreDefinedValue(mode, v => { v.PersistencyGuid = "mode-2"; v.IntegerValue = 2; v.IsHexValue = true; });
            // Only value 1 gets the file1 dependency, matching the loaded data that the first test
            // checks.
            ModelObjectFactory.CreateParameterFileDependency(one).ParameterFileKey = "file1";
            mode.CreateMin().IntegerValue = 0;
            mode.CreateMax().IntegerValue = 10;
            ModelObjectFactory.CreatePossibleValue(mode, v => v.IntegerValue = 1);
            ModelObjectFactory.CreateValueTableEntry(mode.CreateValueTable(), e => { e.Value = 1; e.Text = "One"; });
            // The start value is set after both values exist and points at value 2, the hex one.
            mode.TUStartValue = two;
            var speed = ModelObjectFactory.CreateVariantProperty(root, "Speed");
            speed.ValueType = EnumControlVariableValueType.String;
            // Speed's only value is created inline and linked as a value that mode value 1
            // implies.
            one.AddImplyingValue(ModelObjectFactory.CreatePreDefinedValue(speed, v => { v.PersistencyGuid = "speed-fast"; v.StringValue = "fast"; }));
            // Adds the A::p entry that the first test finds in ModifiableParameters.
            ModelObjectFactory.CreateParameterRef(root, "A::p", true);
            return model;
        }

        [Fact]
        public void ModelObjectFactory_BuildsTheSameModelInCode()
        {
            // Equal text means the factory's element order and defaults match what the writer
            // produces for the loaded file.
            Assert.Equal(ProjectText(), Write(BuildProject()));
        }

        /// <summary>
        /// Runs the validator and checks that its return value is true exactly when the collector
        /// holds no results, then returns the error texts in collection order.
        /// </summary>
        private static string[] Findings(ProjectModel model)
        {
            var collector = ProjectModelValidator.ModelValidationResultCollector;
            var valid = ProjectModelValidator.ValidateModel(collector, model);
            Assert.Equal(collector.Results.Count == 0, valid);
            return collector.Results.Select(r => r.ErrorText).ToArray();
        }

        [Fact]
        public void ProjectModelValidator_ValidModel_GivesNoResults()
        {
            var model = Load(ProjectText());
            // The possible value list is cleared, because while it is not empty, value table
            // entries and implying values outside it are reported, as the out-of-range test shows.
            Variable(model, 0).PossibleValues.Clear();
            Assert.Empty(Findings(model));
        }

        [Fact]
        public void ProjectModelValidator_FindsBadNames()
        {
            var model = BuildProject();
            // An empty name and a name starting with a digit give the first two texts; the two
            // variables named Dup give one uniqueness finding each.
            Variable(model, 0).Name = string.Empty;
            Variable(model, 1).Name = "1x";
            var third = ModelObjectFactory.CreateVariantProperty(model.ProjectControlVariables, "Dup");
            ModelObjectFactory.CreateVariantProperty(model.ProjectControlVariables, "Dup");
            Assert.Equal(new[] { "Name expected", "Value must be an identifier.", "Name has to be unique.", "Name has to be unique." },
                Findings(model).Where(f => !f.StartsWith("Value is") && !f.StartsWith("Value must be within")));
            // Validation reports duplicates but does not rename them.
            Assert.Equal("Dup", third.Name);
        }

        [Fact]
        public void ProjectModelValidator_FindsBadRanges()
        {
            var model = BuildProject();
            var mode = Variable(model, 0);
            mode.PossibleValues.Clear();
            // With min and max both 0 the range is rejected, so min must be strictly below max.
            mode.Max.IntegerValue = 0;
            Assert.Contains("Minimum value must be less than maximum value", Findings(model));

            // Deleting max, then deleting min while recreating max, isolates each missing-bound
            // message in turn.
            mode.Max.Delete();
            Assert.Contains("Max must be specified.", Findings(model));
            mode.Min.Delete();
            mode.CreateMax().IntegerValue = 1;
            Assert.Contains("Min must be specified.", Findings(model));

            var speed = Variable(model, 1);
            // Speed has the String type, so adding any min to it is flagged.
            speed.CreateMin();
            Assert.Contains("Restriction only possible for types uint, int  and float", Findings(model));

            mode.Max.Delete();
            // Two possible values with the same integer 2 give the uniqueness finding.
            ModelObjectFactory.CreatePossibleValue(mode, v => v.IntegerValue = 2);
            ModelObjectFactory.CreatePossibleValue(mode, v => v.IntegerValue = 2);
            Assert.Contains("Values and names have to be unique.", Findings(model));
        }

        [Fact]
        public void ProjectModelValidator_FindsValuesOutOfRange()
        {
            var model = BuildProject();
            var mode = Variable(model, 0);
            mode.PossibleValues.Clear();
            mode.Min.IntegerValue = 2;
            // With min 2 exactly two values are reported, and the start value 2 is not among them,
            // so a value equal to min passes.
            Assert.Equal(new[] { "Value is less than min.", "Value is less than min." }, Findings(model));

            mode.Min.IntegerValue = 0;
            // With max 1 only the start value 2 is reported; value 1 equals max and passes.
            mode.Max.IntegerValue = 1;
            // The start value 2 is above max.
            Assert.Equal(new[] { "Value is greater than max." }, Findings(model));

            mode.Max.IntegerValue = 10;
            ModelObjectFactory.CreatePossibleValue(mode, v => v.IntegerValue = 2);
            // Possible values are now {2}, and the new table entry 3 lies outside that list like
            // table entry 1.
            ModelObjectFactory.CreateValueTableEntry(mode.ValueTable, e => { e.Value = 3; e.Text = "Three"; });
            // The table entries 1 and 3 and the value 1 that implies another are not possible values.
            Assert.Equal(Enumerable.Repeat("Value must be within the declared range", 3), Findings(model));
        }

        [Fact]
        public void ProjectModelValidator_FindsBadValueTables()
        {
            var model = BuildProject();
            var mode = Variable(model, 0);
            mode.PossibleValues.Clear();
            var table = mode.ValueTable;
            // Entry value 1 with text One repeats the existing entry, entry 2 has empty text and
            // entry 3 uses the variable name Mode; the four texts come in this order.
            ModelObjectFactory.CreateValueTableEntry(table, e => { e.Value = 1; e.Text = "One"; });
            ModelObjectFactory.CreateValueTableEntry(table, e => { e.Value = 2; e.Text = string.Empty; });
            ModelObjectFactory.CreateValueTableEntry(table, e => { e.Value = 3; e.Text = "Mode"; });
            Assert.Equal(new[] { "Description already used for the parameter at line One", "Value already used in value list.", "Description expected", "Description must not be identical to used defines." },
                Findings(model));

            // A value table on the String variable Speed is flagged because tables need integers.
            Variable(model, 1).CreateValueTable();
            Assert.Contains("Value tables can only be used with integers validation of range not possible", Findings(model));
        }

        [Fact]
        public void ProjectModelValidator_FindsCircularDependencies()
        {
            var model = BuildProject();
            Variable(model, 0).PossibleValues.Clear();
            var fast = Variable(model, 1).PreDefinedValues[0];
            // Fast now implies mode value 1, which already implies fast, closing a two-value cycle
            // that is reported once per value on it.
            fast.AddImplyingValue(Variable(model, 0).PreDefinedValues[0]);
            Assert.Equal(new[] { "circular dependency", "circular dependency" }, Findings(model));

            // A variable that depends on the cycle without being part of it has none.
            var other = ModelObjectFactory.CreateVariantProperty(model.ProjectControlVariables, "Other");
            other.ValueType = EnumControlVariableValueType.Integer;
            // Other's value 3 only hangs off the cycle, so the count stays at two.
            Variable(model, 0).PreDefinedValues[0].AddImplyingValue(ModelObjectFactory.CreatePreDefinedValue(other, v => v.IntegerValue = 3));
            Assert.Equal(new[] { "circular dependency", "circular dependency" }, Findings(model));
        }
    }
}
