using System.IO;
using System.Linq;
using Vector.OBVETEC.Models.Parameter;
using Vector.OBVETEC.Models.Parameter.Entities;
using Vector.OBVETEC.Models.Parameter.Persistency;
using Xunit;

namespace Vector.Tests
{
    public class ParameterReaderTests
    {
        internal static string DataFile(string name)
        {
            return Path.Combine(System.AppContext.BaseDirectory, "Data", name);
        }

        internal static ParameterModel Read(string text)
        {
            var model = new ParameterModel();
            var reader = new ModelReader(model);
            Assert.True(reader.ReadFromString(text), string.Join("\n", reader.GetReaderErrorStrings()));
            return model;
        }

        [Fact]
        public void ReadFromString_BuildsGroupsAndScalarParameters()
        {
            var model = Read(File.ReadAllText(DataFile("TwoGroups.txt")));

            var groups = model.ParameterDB.ParameterGroups.ToList();
            Assert.Equal(new[] { "G1", "G2" }, groups.Select(g => g.Name));
            var section = (ScalarParameterFileSection)groups[0].ParameterFileSections.Single();
            var parameters = section.Parameters.ToList();
            Assert.Equal(new[] { "A::B::p1", "p2", "p3" }, parameters.Select(p => p.FullyQualifiedName));
            Assert.Equal(EnumParameterValueType.Integer, parameters[0].ValueType);
            Assert.Equal(5, parameters[0].ParameterValueDependencies.Single().Value.IntegerValue);
            Assert.Equal("first", parameters[0].InfoString);
            // An Auto parameter takes the type that fits its values.
            Assert.True(parameters[1].ValueAutoType);
            Assert.Equal(EnumParameterValueType.Integer, parameters[1].ValueType);
            Assert.Equal(31, parameters[1].ParameterValueDependencies.Single().Value.IntegerValue);
            Assert.Equal("hello", parameters[2].ParameterValueDependencies.Single().Value.StringValue);
            var floatParameter = ((ScalarParameterFileSection)groups[1].ParameterFileSections.Single()).Parameters.Single();
            Assert.Equal(1.5, floatParameter.ParameterValueDependencies.Single().Value.DoubleValue);
        }
    }
}
