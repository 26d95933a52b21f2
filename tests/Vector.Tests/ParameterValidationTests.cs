/*
 * Checks ParameterModelValidator on models parsed from inline text or files: names and their
 * uniqueness across context models, values against their declared types, selector values, and
 * selectors bound to a project control variable. Validate and Errors wrap ValidateModel with a
 * symbol validator that knows two words and with optional control variables. Errors also checks
 * that the returned validity agrees with the error classes of the results. Each check reads
 * ModelValidationResultCollector anew and expects it to start empty, so results do not carry over
 * between checks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Vector.OBVETEC.Models.Parameter;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;
using Vector.OBVETEC.Models.Parameter.Entities;
using Vector.OBVETEC.Models.Parameter.Validation;
using Vector.Reusable.ModelFramework;
using Xunit;
using ProjectFactory = Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.ModelObjectFactory;

namespace Vector.Tests
{
    public class ParameterValidationTests
    {
        /// <summary>
        /// Header plus the column line of a single record scalar section; tests append parameter
        /// lines such as "p\tInteger\t\t1\n".
        /// </summary>
        private const string Scalar = ParameterFileTests.Header + "ScalarSingleRecord\n\nName\tType\tInfo\tValue\n";

        /// <summary>
        /// Accepts the symbols named "sym", rejects "bad" with a message and knows no other.
        /// </summary>
        private class SymbolValidator : ISymbolValidator
        {
            public bool ValidateSymbolValue(string persistenceString, EnumParameterValueType type, out string error)
            {
                // The message reaches the validation results unchanged, as the "unknown symbol
                // bad" cases below check; for "sym" it stays empty.
                error = persistenceString == "bad" ? "unknown symbol bad" : string.Empty;
                return persistenceString == "sym" || persistenceString == "bad";
            }
        }

        /// <summary>
        /// context holds further models whose names count for the uniqueness check;
        /// controlVariables stays null when a test needs no project variables.
        /// </summary>
        private static List<ModelValidationResult> Validate(ParameterModel model, out bool valid, IEnumerable<ControlVariable> controlVariables = null, params ParameterModel[] context)
        {
            var collector = ParameterModelValidator.ModelValidationResultCollector;
            valid = ParameterModelValidator.ValidateModel(collector, model, context, new SymbolValidator(), controlVariables);
            return collector.Results;
        }

        private static string[] Errors(string text, IEnumerable<ControlVariable> controlVariables = null)
        {
            bool valid;
            var results = Validate(ParameterFileTests.Read(text), out valid, controlVariables);
            // Validity follows the error class: any result of class 1 or lower must make it false,
            // and results of higher classes alone must leave it true.
            Assert.Equal(!results.Any(r => r.ValidationErrorClass <= 1), valid);
            return results.Select(r => r.ErrorText).ToArray();
        }

        /// <summary>
        /// The control variable A::Var as the project model holds it.
        /// </summary>
        private static ControlVariable ControlVariable(EnumControlVariableValueType type, params int[] possibleValues)
        {
            var projectModel = new ProjectModel();
            // Creates variable "Var" in namespace "A", so its qualified name A::Var matches the
            // "[A::Var]" selector type that ControlledSection writes.
            var variable = ProjectFactory.CreateVariantProperty(projectModel.CreateProjectControlVariables(), "Var");
            variable.Namespace = "A";
            variable.ValueType = type;
            foreach (var possibleValue in possibleValues)
            {
                // Each given integer becomes a possible value of the variable.
                ProjectFactory.CreatePossibleValue(variable, value => value.IntegerValue = possibleValue);
            }
            return variable;
        }

        private static string ControlledSection(params string[] selectors)
        {
            // For example ("0", "1") gives "SelectorType\t[A::Var]\t\t0\t1" and
            // "q\tString\t\tv\tv", one "v" per selector so every column has a value.
            return ParameterFileTests.Header + "ScalarMultiRecord\n\nName\tType\tInfo\tValue\nSelectorType\t[A::Var]\t\t" + string.Join("\t", selectors)
                + "\nq\tString\t\t" + string.Join("\t", selectors.Select(s => "v")) + "\n";
        }

        [Fact]
        public void ValidateModel_ValidModel_GivesNoResults()
        {
            bool valid;
            // The sample with every record kind has no findings once A::Var exists as an integer
            // variable with possible values 0 and 1.
            var results = Validate(ParameterFileTests.Read(ParameterFileTests.DataText("AllRecordKinds.txt")), out valid, new[] { ControlVariable(EnumControlVariableValueType.Integer, 0, 1) });
            Assert.Empty(results);
            Assert.True(valid);

            var collector = ParameterModelValidator.ModelValidationResultCollector;
            // This overload takes the context as a name-to-entity map; the Integer value "sym"
            // passes because the symbol validator accepts it.
            Assert.True(ParameterModelValidator.ValidateModel(collector, ParameterFileTests.Read(Scalar + "n\tInteger\t\tsym\n"), new MultiMap<string, IValidationEntity>(), new SymbolValidator()));
        }

        [Fact]
        public void ValidateModel_FindsNamesNotUniqueAcrossContextModelsAndFiles()
        {
            bool valid;
            var model = ParameterFileTests.Read(Scalar + "p\tInteger\t\t1\nA::p\tInteger\t\t1\n");
            var other = ParameterFileTests.Read(Scalar + "p\tInteger\t\t2\n");
            // "p" and "A::p" lie in different namespaces and do not clash; only "p" collides with
            // "p" of the other model, and the single finding points at the first parameter.
            var results = Validate(model, out valid, null, other);
            Assert.False(valid);
            Assert.Equal(new[] { "Attribute must not be identical to a used define." }, results.Select(r => r.ErrorText));
            Assert.Equal(0, results[0].ModelPosition.Parameter.IndexInMasterContainer);

            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                var first = Path.Combine(dir, "first.txt");
                var second = Path.Combine(dir, "second.txt");
                File.WriteAllText(first, Scalar + "p\tInteger\t\t1\n");
                File.WriteAllText(second, Scalar + "p\tInteger\t\t2\n");
                var collector = ParameterModelValidator.ModelValidationResultCollector;
                // Listing both files makes their two "p" parameters collide in one finding;
                // listing only the first leaves nothing to collide with.
                Assert.False(ParameterModelValidator.ValidateModel(collector, first, new[] { first, second }, null));
                Assert.Single(collector.Results);
                Assert.True(ParameterModelValidator.ValidateModel(collector = ParameterModelValidator.ModelValidationResultCollector, first, new[] { first }, null));

                var missing = Path.Combine(dir, "missing.txt");
                // A path to a file that does not exist gives one finding whose position marks the
                // file as invalid.
                Assert.False(ParameterModelValidator.ValidateModel(collector, missing, new string[0], null));
                Assert.Equal("Cannot load file '" + missing + "'", collector.Results.Single().ErrorText);
                Assert.Equal(EnumPositionType.InvalidFile, collector.Results.Single().ModelPosition.PositionType);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Theory]
        [InlineData("1p\tInteger\t\t1\n", "Parameter name has to be valid C identifier and not identical to a used define.")]
        [InlineData("class\tInteger\t\t1\n", "Value must be an identifier.")]
        [InlineData("1ns::p\tInteger\t\t1\n", "Namespace name has to be valid C identifier.")]
        [InlineData("A::x\tInteger\t\t1\nA\tInteger\t\t1\n", "Name must not be identical with namespace")]
        public void ValidateModel_FindsBadNames(string lines, string error)
        {
            // Each line gives exactly one finding: a leading digit, a reserved word, a namespace
            // part with a leading digit, or a parameter named like an existing namespace.
            Assert.Equal(new[] { error }, Errors(Scalar + lines));
        }

        [Fact]
        public void ValidateModel_FindsAnEmptyName()
        {
            var model = ParameterFileTests.Read(Scalar + "p\tInteger\t\t1\n");
            // Emptying the name after reading gives this single finding.
            ParameterFileTests.Section<ScalarParameterFileSection>(model, 0).Parameters[0].Name = string.Empty;
            bool valid;
            Assert.Equal(new[] { "Name of namespace has to be set." }, Validate(model, out valid).Select(r => r.ErrorText));
        }

        [Theory]
        [InlineData("a\ta", "Parameter name has to be unique.")]
        [InlineData("a\t1b", "Parameter has to be valid C identifier and unique.")]
        [InlineData("a\tS", "Parameter must not be identical to struct name.")]
        public void ValidateModel_FindsBadStructMemberNames(string members, string error)
        {
            var errors = Errors(ParameterFileTests.Header + "StructSingleRecord\n\nStructName\tS\nParameterName\t\t" + members
                + "\nType\t\tInteger\tInteger\nInfo\t\t\t\nValue\t\t1\t2\n");
            // A bad member name may be reported more than once, so every finding must carry the
            // same message.
            Assert.Contains(error, errors);
            Assert.All(errors, e => Assert.Equal(error, e));
        }

        [Theory]
        [InlineData("n\tInteger\t\tabc\n", "Integer value expected")]
        [InlineData("n\tInteger\t\tbad\n", "unknown symbol bad")]
        [InlineData("n\tFloat\t\tx\n", "Value must be a double value (including '.')!")]
        [InlineData("n\tData\t\tABC\n", "Hexadecimal digits expected")]
        [InlineData("n\tData\t\t0G\n", "Hexadecimal digits expected")]
        [InlineData("n\tSignal\t\tbad\n", "unknown symbol bad")]
        [InlineData("n\tInteger\t\t\n", "Value expected")]
        public void ValidateModel_FindsValuesThatDoNotFitTheirType(string line, string error)
        {
            bool valid;
            // Covers letters in an Integer, a Float without '.', Data with an odd digit count or a
            // non-hex digit, an unknown symbol for Integer and Signal, and an empty cell; each
            // gives one finding and an invalid model.
            var results = Validate(ParameterFileTests.Read(Scalar + line), out valid);
            Assert.False(valid);
            Assert.Equal(new[] { error }, results.Select(r => r.ErrorText));
        }

        [Fact]
        public void ResultPosition_PointsAtGroupSectionParameterAndValue()
        {
            var model = ParameterFileTests.Read(ParameterFileTests.Header + "Group\tG0\nGroup\tG1\n\nScalarMultiRecord\n\nName\tType\tInfo\tValue\nSelectorType\tInteger\t\t1\t2\n"
                + "DefaultSelector\t1\nok\tInteger\t\t1\t2\nn\tInteger\t\t1\tx\n");
            bool valid;
            // G0 stays empty, so the section sits in group 1; the only bad value is "x", the
            // second value of the second parameter, giving index 1 for group, parameter and value
            // line.
            var position = Validate(model, out valid).Single().ModelPosition;
            var section = model.ParameterDB.ParameterGroups[1].ParameterFileSections[0];
            var value = ((ScalarParameterFileSection)section).Parameters[1].ParameterValueDependencies[1].Value;
            Assert.Equal(EnumPositionType.Value, position.PositionType);
            Assert.Equal(1, position.Group.IndexInMasterContainer);
            Assert.Equal(section.UniqueKey, position.Section.UniqueKey);
            Assert.Equal(1, position.Parameter.IndexInMasterContainer);
            Assert.Equal(1, position.ValueDependency.IndexInMasterContainer);
            Assert.Equal(value.UniqueKey, position.Value.UniqueKey);

            // A struct member without a value for the first selector still points at its struct and itself.
            model = ParameterFileTests.Read(ParameterFileTests.Header + "StructMultiRecord\n\nStructName\tSM\nSelectorType\tString\ton\t\toff\t\nDefaultSelector\ton\n"
                + "ParameterName\t\tm\tn\tm\tn\nType\t\tInteger\tInteger\tInteger\tInteger\nInfo\t\t\t\t\t\nValue\t\t1\t2\tx\t4\n");
            var member = ParameterFileTests.Section<StructParameterFileSection>(model, 0).ParameterStruct[0].Parameters[0];
            // Deleting m's first value line leaves its "off" value "x" as the bad value, whose
            // position must still name m as the sub parameter.
            member.ParameterValueDependencies[0].Delete();
            position = Validate(model, out valid).Single(r => r.ErrorText == "Integer value expected").ModelPosition;
            Assert.Equal(member.UniqueKey, position.SubParameter.UniqueKey);
        }

        [Theory]
        [InlineData("String", "a\ta", "Selector value has to be unique")]
        [InlineData("String", " \ta", "Value expected")]
        [InlineData("Integer", "1\tx", "Integer value expected")]
        [InlineData("Integer", "1\t1", "Selector value has to be unique")]
        public void ValidateSelectors_FindsBadSelectorValues(string selectorType, string selectors, string error)
        {
            var model = ParameterFileTests.Read(ParameterFileTests.Header + "ScalarMultiRecord\n\nName\tType\tInfo\tValue\nSelectorType\t" + selectorType + "\t\t" + selectors + "\n");
            var collector = ParameterModelValidator.ModelValidationResultCollector;
            // Selectors are checked on their own here, with null as the last argument; a blank " "
            // gives "Value expected", and "a\ta" or "1\t1" gives the uniqueness message.
            Assert.False(ParameterModelValidator.ValidateSelectors(collector, ParameterFileTests.Section<ParameterFileSection>(model, 0), null));
            Assert.Contains(error, collector.Results.Select(r => r.ErrorText));
            Assert.Equal(EnumPositionType.Selector, collector.Results[0].ModelPosition.PositionType);
        }

        [Fact]
        public void ControlVariableSelectors_AreCheckedAgainstTheProjectVariables()
        {
            // Without project variables each of the two selectors reports the variable as missing.
            Assert.Equal(new[] { "Control variable is missing.", "Control variable is missing." }, Errors(ControlledSection("0", "1")));
            Assert.Empty(Errors(ControlledSection("0", "1"), new[] { ControlVariable(EnumControlVariableValueType.Integer) }));
            Assert.Empty(Errors(ControlledSection("low"), new[] { ControlVariable(EnumControlVariableValueType.String) }));
            // A Double variable is rejected with a message naming its type and the position 0.
            Assert.Equal(new[] { "Control variable referenced in value table 'Double' at position '0' must be an existing parameter of type unsigned integer" },
                Errors(ControlledSection("0"), new[] { ControlVariable(EnumControlVariableValueType.Double) }));
            Assert.Contains("Integer value expected", Errors(ControlledSection("0", "x"), new[] { ControlVariable(EnumControlVariableValueType.Integer) }));

            var withTable = ControlVariable(EnumControlVariableValueType.Integer);
            ProjectFactory.CreateValueTableEntry(withTable.CreateValueTable(), entry => { entry.Value = 1; entry.Text = "One"; });
            // The value table entry lets its text "One" stand for the value 1, while "Two" matches
            // no entry.
            Assert.Empty(Errors(ControlledSection("0", "One"), new[] { withTable }));
            Assert.Equal(new[] { "Integer value or value table entry expected" }, Errors(ControlledSection("0", "Two"), new[] { withTable }));
            // "1" and "One" both resolve to 1, so both selectors are reported as duplicates.
            Assert.Equal(new[] { "Selector value has to be unique", "Selector value has to be unique" }, Errors(ControlledSection("1", "One"), new[] { withTable }));
        }

        [Fact]
        public void ControlVariableSelectors_OutsideRangeOrPossibleValues_AreWarnings()
        {
            var ranged = ControlVariable(EnumControlVariableValueType.Integer);
            ranged.CreateMin().IntegerValue = 0;
            ranged.CreateMax().IntegerValue = 5;
            // With min 0 and max 5, only the selector 6 lies outside, so one finding names the
            // variable.
            Assert.Equal(new[] { "Control variable 'A::Var' is out of range." }, Errors(ControlledSection("0", "6"), new[] { ranged }));

            // With possible values 1 and 2, selector 3 is reported with its value, followed by a
            // second, general message about MIN/MAX.
            Assert.Equal(new[] { "Control variable 'A::Var' value '3' is out of range.", "Not all values within range defined by MIN/MAX are possible. This is because scaling and offset are used." },
                Errors(ControlledSection("1", "3"), new[] { ControlVariable(EnumControlVariableValueType.Integer, 1, 2) }));
        }

        [Fact]
        public void IsValueStringValidForTypeAndValidateNameAndUniqueness_WorkOnTheirOwn()
        {
            var model = ParameterFileTests.Read(Scalar + "p\tInteger\t\t1\n");
            var parameter = ParameterFileTests.Section<ScalarParameterFileSection>(model, 0).Parameters[0];
            var collector = ParameterModelValidator.ModelValidationResultCollector;
            // Accepts hex for Integer, a decimal comma for Float and mixed-case hex bytes
            // separated by a space for Data; only "1.5" as Integer fails, adding one finding.
            Assert.True(ParameterModelValidator.IsValueStringValidForType(collector, parameter, "0x7F", EnumParameterValueType.Integer, 0, 0, false, 0, null));
            Assert.True(ParameterModelValidator.IsValueStringValidForType(collector, parameter, "1,5", EnumParameterValueType.Float, 0, 0, false, 0, null));
            Assert.True(ParameterModelValidator.IsValueStringValidForType(collector, parameter, "0A ff", EnumParameterValueType.Data, 0, 0, false, 0, null));
            Assert.False(ParameterModelValidator.IsValueStringValidForType(collector, parameter, "1.5", EnumParameterValueType.Integer, 0, 0, false, 0, null));
            Assert.Equal("Integer value expected", collector.Results.Single().ErrorText);

            var context = new MultiMap<string, IValidationEntity>();
            context.Add("p", parameter);
            // "p" maps to this parameter in the context, so it is unique; a null entity with the
            // same name counts as a second owner and fails.
            Assert.True(ParameterModelValidator.ValidateNameAndUniqueness(collector, parameter, "p", string.Empty, context, false, new HashSet<string>()));
            Assert.False(ParameterModelValidator.ValidateNameAndUniqueness(collector, null, "p", string.Empty, context, false, new HashSet<string>()));
            // The set passed last contains "N::q", so q in namespace N collides with it and the
            // namespace message is added.
            Assert.False(ParameterModelValidator.ValidateNameAndUniqueness(collector, parameter, "q", "N", context, false, new HashSet<string> { "N::q" }));
            Assert.Equal("Name must not be identical with namespace", collector.Results.Last().ErrorText);
        }
    }
}
