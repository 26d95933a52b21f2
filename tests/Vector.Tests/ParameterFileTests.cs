/*
 * Exercises reading, writing and copying of the tab-separated parameter text format. Small helpers
 * load sample files from the Data folder beside the test binaries, or parse inline text that
 * starts with Header. Each test then inspects the resulting ParameterModel, rewrites it with
 * ModelWriter, or edits it through ModelObjectFactory and ParameterValueConvert before checking
 * the outcome. Line endings are turned into "\n" on every read and write, so expected strings can
 * be compared literally. The validation tests reuse Header, Read, DataText and Section.
 */
using System.IO;
using System.Linq;
using Vector.OBVETEC.Models.Parameter;
using Vector.OBVETEC.Models.Parameter.Entities;
using Vector.OBVETEC.Models.Parameter.Persistency;
using Vector.OBVETEC.Models.Parameter.Validation;
using Xunit;

namespace Vector.Tests
{
    public class ParameterFileTests
    {
        /// <summary>
        /// First line of every text the reader accepts; the error cases below show that a version
        /// other than 1.0, or an empty version, is rejected.
        /// </summary>
        internal const string Header = "Vector Parameter\t1.0\n";

        /// <summary>
        /// Resolves sample files relative to the output directory, so the Data files must be copied
        /// beside the test assembly; a file that does not exist still yields a path, which
        /// LoadParameterModel turns into null below.
        /// </summary>
        internal static string DataFile(string name)
        {
            return Path.Combine(System.AppContext.BaseDirectory, "Data", name);
        }

        internal static string DataText(string name)
        {
            // Turning "\r\n" into "\n" lets exact text comparisons pass whichever line endings the
            // sample file was saved with.
            return File.ReadAllText(DataFile(name)).Replace("\r\n", "\n");
        }

        internal static string Write(ParameterModel model)
        {
            return new ModelWriter(model).WriteToString().Replace("\r\n", "\n");
        }

        /// <summary>
        /// Fails the calling test on a reader error and shows every reader error string, one per
        /// line, as the assertion message; on success the newly filled model is returned.
        /// </summary>
        internal static ParameterModel Read(string text)
        {
            var model = new ParameterModel();
            var reader = new ModelReader(model);
            Assert.True(reader.ReadFromString(text), string.Join("\n", reader.GetReaderErrorStrings()));
            return model;
        }

        /// <summary>
        /// Looks only in the first group and casts the section at the index, so a wrong T throws
        /// instead of returning null; tests use it for texts with a single group.
        /// </summary>
        internal static T Section<T>(ParameterModel model, int index) where T : ParameterFileSection
        {
            return (T)model.ParameterDB.ParameterGroups[0].ParameterFileSections[index];
        }

        [Fact]
        public void ReadFromString_BuildsGroupsAndScalarParameters()
        {
            // Expects group G1 with three scalar parameters and group G2 with one float; the first
            // name keeps its namespace prefix "A::B::", while p2 and p3 have none.
            var model = Read(DataText("TwoGroups.txt"));

            var groups = model.ParameterDB.ParameterGroups.ToList();
            Assert.Equal(new[] { "G1", "G2" }, groups.Select(g => g.Name));
            var parameters = ((ScalarParameterFileSection)groups[0].ParameterFileSections.Single()).Parameters.ToList();
            Assert.Equal(new[] { "A::B::p1", "p2", "p3" }, parameters.Select(p => p.FullyQualifiedName));
            Assert.Equal(EnumParameterValueType.Integer, parameters[0].ValueType);
            Assert.Equal(5, parameters[0].ParameterValueDependencies.Single().Value.IntegerValue);
            Assert.Equal("first", parameters[0].InfoString);
            Assert.Equal("hello", parameters[2].ParameterValueDependencies.Single().Value.StringValue);
            var floatParameter = ((ScalarParameterFileSection)groups[1].ParameterFileSections.Single()).Parameters.Single();
            Assert.Equal(1.5, floatParameter.ParameterValueDependencies.Single().Value.DoubleValue);
        }

        [Fact]
        public void LoadParameterDB_ReadsEveryRecordKind_AndWritesTheSameText()
        {
            var model = new ParameterModel();
            Assert.True(new ModelReader(model).LoadParameterDB(DataFile("AllRecordKinds.txt")));

            var sections = model.ParameterDB.ParameterGroups[0].ParameterFileSections.ToList();
            // One flag per section in file order, so the sample holds eight sections, and the
            // single and multi record kinds are checked in that order.
            Assert.Equal(new[] { true, false, false, true, true, true, true, false }, sections.Select(s => s.IsMultiRecord));
            var multi = (ScalarParameterFileSection)sections[0];
            Assert.Equal(EnumSelectorType.Integer, multi.SelectorType);
            Assert.Equal(new[] { 1, 2 }, multi.Selectors.Select(s => s.IntegerValue));
            // Assert.Same: the default selector must be the selector object itself, not an equal
            // copy.
            Assert.Same(multi.Selectors[0], multi.DefaultSelector.Selector);
            var p = multi.Parameters.Single();
            Assert.Equal("A::B::p", p.FullyQualifiedName);
            // The second value line of p is tied to the second selector object, and its value
            // reads as 255.
            Assert.Same(multi.Selectors[1], p.ParameterValueDependencies[1].Selector);
            Assert.Equal(255, p.ParameterValueDependencies[1].Value.IntegerValue);

            var structList = ((StructListParameterFileSection)sections[3]).ParameterStructList.Single();
            Assert.Equal(new[] { "x", "y" }, structList.ParameterLists.Select(l => l.Name));
            Assert.Equal(new[] { "red", "blue" }, structList.ParameterLists[0].ParameterValueListDependencies.Select(d => d.Selector.StringValue));

            // A selector type in brackets references a control variable through the default selector.
            var controlled = sections[4];
            Assert.Equal(EnumSelectorType.ControlVarDep, controlled.SelectorType);
            var controlVariable = model.ParameterDB.ControlVariableRefs.Single();
            Assert.Equal("A::Var", controlVariable.ValueAsString);
            Assert.Same(controlVariable, controlled.DefaultSelector.CtrlVarDependency);
            // The qualified names yield namespace A with the single child namespace B.
            Assert.Equal(new[] { "A", "B" }, new[] { model.ParameterDB.Namespaces.Single().Name, model.ParameterDB.Namespaces.Single().ChildNamespaces.Single().Name });

            // Round trip: writing the loaded model must reproduce the file text exactly after
            // line-ending normalization, and neither loading nor writing may leave the model
            // dirty.
            Assert.Equal(DataText("AllRecordKinds.txt"), Write(model));
            Assert.False(model.IsDirty);
        }

        [Theory]
        [InlineData("Vector Parameter\t2.0\nGroup\tG\n", "Cannot read the parameter file, because the version is not 1.0")]
        [InlineData("Vector Parameter\t\nGroup\tG\n", "Cannot read the parameter file, because the file version could not be determined.")]
        [InlineData(Header + "Group\tG\nnonsense\n", "expecting start of group in line 3")]
        [InlineData(Header + "ScalarSingleRecord\n\nName\tType\n", "did not find correct header for ScalarSingleRecord")]
        [InlineData(Header + "ScalarSingleRecord\n\nName\tType\tInfo\tValue\np\tNumber\t\t1\n", "could not convert parameter value type \"Number\"")]
        [InlineData(Header + "ScalarMultiRecord\n\nName\tType\tInfo\tValue\nSelectorType\tColor\t\t1\n", "undefined selector type")]
        public void ReadFromString_MalformedFile_ReturnsFalseWithMessage(string text, string message)
        {
            // Each case is a broken text; reading must fail, and one error string must begin with
            // the given message, so text may follow the prefix.
            var reader = new ModelReader(new ParameterModel());
            Assert.False(reader.ReadFromString(text));
            Assert.Contains(reader.GetReaderErrorStrings(), error => error.StartsWith(message));
        }

        [Fact]
        public void ModelWriter_OmitEmptyGroupAndReplaceAutoType()
        {
            var model = Read(Header + "ScalarSingleRecord\n\nName\tType\tInfo\tValue\nn\tAuto\t\t0x10\nf\tAuto\t\t2.5\n");
            // Records before any group line go into a hidden group without name, on every read.
            var reader = new ModelReader(model);
            Assert.True(reader.ReadFromString(Header + "ScalarSingleRecord\n\nName\tType\tInfo\tValue\nx\tAuto\t\t1\n"));
            Assert.True(reader.ReadFromString(Header + "ScalarSingleRecord\n\nName\tType\tInfo\tValue\nn\tAuto\t\t0x10\nf\tAuto\t\t2.5\n"));
            // Three reads into the same model, the second one with a parameter x, still leave
            // exactly one group, and it starts hidden.
            var group = model.ParameterDB.ParameterGroups.Single();
            Assert.False(group.Visible);
            group.Visible = true;
            var writer = new ModelWriter(model);
            // Once visible, the unnamed group is written as "Group", a tab and an empty name.
            Assert.Contains("Group\t\n", writer.WriteToString().Replace("\r\n", "\n"));

            // OmitEmptyGroup drops the unnamed group line; ReplaceAutoType writes the detected
            // type in place of Auto, so "0x10" gets Integer and "2.5" Float while the value text
            // stays as read.
            writer.OmitEmptyGroup = true;
            writer.ReplaceAutoType = true;
            var text = writer.WriteToString().Replace("\r\n", "\n");
            Assert.DoesNotContain("Group", text);
            Assert.Contains("n\tInteger\t\t0x10\n", text);
            Assert.Contains("f\tFloat\t\t2.5\n", text);

            // WriteParameterDB must put the same text into the file that WriteToString returns;
            // the temp file is deleted even when an assertion fails.
            var path = Path.GetTempFileName();
            try
            {
                Assert.True(writer.WriteParameterDB(path));
                Assert.Equal(text, File.ReadAllText(path).Replace("\r\n", "\n"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CopyPasteHelper_WritesTheBlockOfGroupSectionAndParameter()
        {
            var twoGroups = Read(DataText("TwoGroups.txt"));
            // Copying the second group gives a complete file on its own: Header, the group line,
            // then its single section with its column header, each block closed by an empty line.
            var groupText = CopyPasteHelper.GetStringRepresentation(twoGroups.ParameterDB.ParameterGroups[1]).Replace("\r\n", "\n");
            Assert.Equal(Header + "Group\tG2\n\nScalarSingleRecord\n\nName\tType\tInfo\tValue\nf\tFloat\t\t1.5\n\n", groupText);

            var model = Read(DataText("AllRecordKinds.txt"));
            var group = model.ParameterDB.ParameterGroups[0];

            var sectionText = CopyPasteHelper.GetStringRepresentation(group.ParameterFileSections[2]).Replace("\r\n", "\n");
            // Struct rows: each row label is followed by an empty cell, then one column per member
            // a and b.
            Assert.Equal(Header + "Group\tMain\n\nStructSingleRecord\n\nStructName\tS\nParameterName\t\ta\tb\nType\t\tAuto\tAuto\nInfo\t\t\t\nValue\t\t1\tx\n\n", sectionText);

            var parameter = Section<ScalarParameterFileSection>(model, 0).Parameters.Single();
            var parameterText = CopyPasteHelper.GetStringRepresentation(parameter).Replace("\r\n", "\n");
            // Copying a parameter of a multi record section also writes the section's SelectorType
            // and DefaultSelector lines, with one value column per selector; 255 appears as
            // "0xFF".
            Assert.Contains("SelectorType\tInteger\t\t1\t0x2\nDefaultSelector\t1\nA::B::p\tInteger\t\t10\t0xFF\n", parameterText);
            var list = Section<ScalarListParameterFileSection>(model, 1).ParameterLists.Single();
            // A list writes its first value on the name line and each further value on its own
            // line after three empty cells for name, type and info.
            Assert.Contains("L\tAuto\t\t1\n\t\t\t2\n\t\t\t3\n", CopyPasteHelper.GetStringRepresentation(list).Replace("\r\n", "\n"));

            // A struct section without a struct copies out empty.
            var empty = ModelObjectFactory.CreateStructParameterFileSection(group, false);
            Assert.Equal(Header + "Group\tMain\n\nStructSingleRecord\n\n", CopyPasteHelper.GetStringRepresentation(empty).Replace("\r\n", "\n"));
        }

        [Fact]
        public void ParameterModelHelper_LoadsAndListsParametersAndNamespaces()
        {
            // A path to a file that does not exist gives null rather than an exception.
            Assert.Null(ParameterModelHelper.LoadParameterModel(DataFile("Missing.txt")));
            var model = ParameterModelHelper.LoadParameterModel(DataFile("AllRecordKinds.txt"));

            var parameters = ParameterModelHelper.GetParametersFromModel(model);
            // Keys come in file order, one per parameter, list, struct and struct list, without
            // namespace prefix ("p" rather than "A::B::p").
            Assert.Equal(new[] { "p", "L", "S", "SL", "q", "LM", "SM", "SL1" }, parameters.Keys);
            // Sorted before comparing, so the order in which the namespaces are collected does not
            // matter.
            Assert.Equal(new[] { "A", "A::B" }, ParameterModelHelper.GetFullyQualifiedNamespaces(parameters.Values).OrderBy(n => n));
        }

        [Fact]
        public void ParameterValueConvert_SetsIntegerHexFloatStringAndSymbolicValues()
        {
            var model = Read(Header + "ScalarSingleRecord\n\nName\tType\tInfo\tValue\ni\tInteger\t\t0\ns\tString\t\tx\n");
            var section = Section<ScalarParameterFileSection>(model, 0);
            var integer = section.Parameters[0];
            var value = integer.ParameterValueDependencies[0].Value;

            ParameterValueConvert.SetValue(integer, "-12");
            Assert.Equal(-12, value.IntegerValue);
            // Hex input is stored as its number, and the kept text gets a "0x" prefix with
            // upper-case digits, so "0xff" reads back as "0xFF".
            ParameterValueConvert.SetValue(integer, "0xff");
            Assert.Equal(255, value.IntegerValue);
            Assert.Equal("0xFF", value.OriginalStringValue);
            // 18446744073709551615 is above the largest signed 64-bit value, so the value is
            // flagged as unsigned 64-bit and ToString prints it in decimal; the same maximum in
            // hex also switches the parameter's technical type to UInt64.
            ParameterValueConvert.SetValue(integer, "18446744073709551615");
            Assert.True(value.IsUInt64Value);
            Assert.Equal("18446744073709551615", ParameterValueConvert.ToString(value));
            ParameterValueConvert.SetValue(integer, "0xFFFFFFFFFFFFFFFF");
            Assert.True(value.IsUInt64Value);
            Assert.Equal(EnumTechnicalParameterValueType.UInt64, integer.TechnicalValueType);

            // With the "VtSv_" prefix the text becomes a symbolic value of source SysVar, and only
            // the part after the prefix, "Speed", is stored.
            ParameterValueConvert.SetValue(integer, "VtSv_Speed");
            Assert.Equal(EnumSymbolicValueSourceType.SysVar, value.SymbolicValueSourceType);
            Assert.Equal("Speed", value.StringValue);

            // A String parameter keeps the text as given, the space included.
            ParameterValueConvert.SetValue(section.Parameters[1], "hello world");
            Assert.Equal("hello world", section.Parameters[1].ParameterValueDependencies[0].Value.StringValue);

            // Data values are identified by their bytes, also when the type is automatic or no bytes are set.
            var data = Read(Header + "ScalarSingleRecord\n\nName\tType\tInfo\tValue\na\tAuto\t\t0A FF\nd\tData\t\t\n");
            var dataParameters = Section<ScalarParameterFileSection>(data, 0).Parameters;
            // The Auto value "0A FF" keeps its byte text as identifier; a new value under the Data
            // parameter without bytes has an empty identifier.
            Assert.Equal("0A FF", dataParameters[0].ParameterValueDependencies[0].Value.DumpIdentifier);
            Assert.Equal(string.Empty, ModelObjectFactory.CreateParameterValue(ModelObjectFactory.CreateParameterValueDependency(dataParameters[1])).DumpIdentifier);

            // The text of an existing list value is replaced.
            var list = Read(Header + "ScalarListSingleRecord\n\nName\tType\tInfo\tValues\nl\tAuto\t\t1\n\t\t\t2\n");
            var listParameter = Section<ScalarListParameterFileSection>(list, 0).ParameterLists[0];
            // Index 0 with a null third argument addresses the first value of the first value
            // line; the second value "2" stays as read.
            ParameterValueConvert.SetOriginalStringValue(listParameter, 0, null, "9");
            Assert.Equal(new[] { "9", "2" }, listParameter.ParameterValueListDependencies[0].Values.Select(v => v.OriginalStringValue));
        }

        [Fact]
        public void AutoType_IsTheBestFitOfAllValues_AndFollowsValueChanges()
        {
            var model = Read(Header + "ScalarListSingleRecord\n\nName\tType\tInfo\tValues\nl\tAuto\t\t1\n\t\t\t2\n");
            var list = Section<ScalarListParameterFileSection>(model, 0).ParameterLists[0];
            // Values 1 and 2 give Integer as the best fit, with Int32 as the technical type.
            Assert.True(list.ValueAutoType);
            Assert.Equal(EnumParameterValueType.Integer, list.ValueType);
            Assert.Equal(EnumTechnicalParameterValueType.Int32, list.TechnicalValueType);

            // Changing one value invalidates the cached best fit.
            ParameterValueConvert.SetValue(list, 1, "2.5");
            Assert.Equal(EnumParameterValueType.Float, list.ValueType);
            ParameterValueConvert.SetValue(list, 1, "text");
            // Text that is no number makes the whole list String.
            Assert.Equal(EnumParameterValueType.String, list.ValueType);
            // The part after the "Values" header line must still show Auto, since Write leaves
            // ReplaceAutoType unset, with the edited "text" on the continuation line.
            Assert.Equal("l\tAuto\t\t1\n\t\t\ttext\n", Write(model).Split("Values\n")[1].TrimEnd('\n') + "\n");
        }

        [Fact]
        public void Reader_PadsStructListLinesToTheLongestLineOfTheirSelector()
        {
            // Red owns the first x and y columns, blue the second; the second row has no value for
            // blue y, so that line holds only 4 as written.
            var model = Read(Header + "StructListMultiRecord\n\nStructName\tSL\nSelectorType\tString\tred\t\tblue\t\nDefaultSelector\tred\n"
                + "ParameterName\t\tx\ty\tx\ty\nType\t\tInteger\tInteger\tInteger\tInteger\nInfo\t\t\t\t\t\nValues\t\t1\t2\t3\t4\n\t\t5\t6\t7\t\n");
            var lists = Section<StructListParameterFileSection>(model, 0).ParameterStructList[0].ParameterLists;
            // Reading pads each line to the longest line of its selector, here 2, so every line
            // holds two values.
            Assert.All(lists.SelectMany(l => l.ParameterValueListDependencies), d => Assert.Equal(2, d.Values.Count));

            // A selector missing for a list gets its line, padded to the longest line of that selector.
            var section = Section<StructListParameterFileSection>(model, 0);
            // Green gets a line only in list x, with the one value "9".
            var green = ModelObjectFactory.CreateSelector(section);
            green.OriginalStringValue = "green";
            var greenLine = ModelObjectFactory.CreateParameterValueListDependency(lists[0]);
            greenLine.Selector = green;
            ModelObjectFactory.CreateParameterValue(greenLine).OriginalStringValue = "9";
            model.AdjustParameterStructListLengthsForParameterServer();
            Assert.All(lists, l => Assert.Equal(3, l.ParameterValueListDependencies.Count));
            // After adjusting, each list has lines for red, blue and green; list y gains a green
            // line of one value, the length of the longest green line, so its counts read 2, 2, 1.
            Assert.Equal(new[] { 2, 2, 1 }, lists[1].ParameterValueListDependencies.Select(d => d.Values.Count));
            Assert.Same(green, lists[1].ParameterValueListDependencies[2].Selector);

            // A later struct's selectors and lengths count for the earlier structs as well.
            var yellow = ModelObjectFactory.CreateSelector(section);
            yellow.OriginalStringValue = "yellow";
            // Yellow comes from a new struct in the same section, with a line of four values.
            var yellowLine = ModelObjectFactory.CreateParameterValueListDependency(ModelObjectFactory.CreateParameterList(ModelObjectFactory.CreateParameterStructList(section)));
            yellowLine.Selector = yellow;
            foreach (var text in new[] { "1", "2", "3", "4" })
            {
                ModelObjectFactory.CreateParameterValue(yellowLine).OriginalStringValue = text;
            }
            model.AdjustParameterStructListLengthsForParameterServer();
            // Every list of the earlier struct gets a yellow line of four values, the length of
            // the longest yellow line in the section.
            Assert.All(lists, l => Assert.Equal(4, l.ParameterValueListDependencies.Single(d => d.Selector == yellow).Values.Count));
        }

        [Fact]
        public void ModelWriter_StructListColumnsStayAligned_WhenAListIsShorter()
        {
            // Columns x, y and z hold 1 2 3, 4 8 9 and 5 6 7.
            var model = Read(Header + "StructListMultiRecord\n\nStructName\tSL\nSelectorType\tString\tred\t\t\nDefaultSelector\tred\n"
                + "ParameterName\t\tx\ty\tz\nType\t\tInteger\tInteger\tInteger\nInfo\t\t\t\t\nValues\t\t1\t4\t5\n\t\t2\t8\t6\n\t\t3\t9\t7\n");
            var lists = Section<StructListParameterFileSection>(model, 0).ParameterStructList[0].ParameterLists;
            var y = lists[1].ParameterValueListDependencies[0].Values;
            // Deleting from the end leaves y with only 4; its rows without a value are written as
            // empty cells, so z stays in its column.
            y[2].Delete();
            y[1].Delete();
            Assert.EndsWith("Values\t\t1\t4\t5\n\t\t2\t\t6\n\t\t3\t\t7\n\n", Write(model));
            // With y empty, its column is still written as an empty cell on every row.
            y[0].Delete();
            Assert.EndsWith("Values\t\t1\t\t5\n\t\t2\t\t6\n\t\t3\t\t7\n\n", Write(model));
        }

        [Fact]
        public void Reader_StructRecordWithoutTypeLine_CreatesNoParameters()
        {
            // The struct record ends at the empty line after ParameterName; with no Type line the
            // struct has no members, and reading goes on with the scalar section that follows.
            var model = Read(Header + "StructSingleRecord\n\nStructName\tS\nParameterName\t\ta\tb\n\nScalarSingleRecord\n\nName\tType\tInfo\tValue\np\tInteger\t\t1\n");
            Assert.Empty(Section<StructParameterFileSection>(model, 0).ParameterStruct.Single().Parameters);
            Assert.Equal("p", Section<ScalarParameterFileSection>(model, 1).Parameters.Single().Name);
        }
    }
}
