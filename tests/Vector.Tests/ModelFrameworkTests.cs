/*
 * Tests three model-framework helpers: copying a MultiMap keeps its key comparer, a set used as a
 * dictionary finds keys by value and overwrites values, and a name lookup succeeds after an
 * earlier one failed. KeyValueEntry and KeyValueSet form the smallest set that can act as such a
 * dictionary.
 */
using System;
using System.Threading.Tasks;
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel;
using Vector.Reusable.ModelFramework;
using Vector.Tests.Versioned;
using Xunit;
using TUFactory = Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.ModelObjectFactory;

namespace Vector.Tests
{
    /// <summary>
    /// An entry of a set that serves as a dictionary from key to value.
    /// </summary>
    public class KeyValueEntry : ModelObject
    {
        public string Key;
        public string Value;
    }

    /// <summary>
    /// Implements the dictionary view by reading and writing the entry's public fields directly.
    /// </summary>
    public class KeyValueSet : ModelObjectSetWithFactory<KeyValueEntry>, ModelObjectSet<KeyValueEntry>.ISetAsDictionary<string, string>
    {
        public KeyValueSet(ModelObject holderModelObject)
            : base(holderModelObject)
        {
        }

        public string GetKey(KeyValueEntry keyValuePair) { return keyValuePair.Key; }
        public void SetKey(KeyValueEntry keyValuePair, string key) { keyValuePair.Key = key; }
        public string GetValue(KeyValueEntry keyValuePair) { return keyValuePair.Value; }
        public void SetValue(KeyValueEntry keyValuePair, string value) { keyValuePair.Value = value; }
    }

    public class ModelFrameworkTests
    {
        [Fact]
        public void MultiMap_CopyKeepsTheKeyComparer()
        {
            // With a case-insensitive comparer, "Key", "KEY" and "key" are one key, so the copy
            // must end with one key holding both values.
            var map = new MultiMap<string, int>(StringComparer.OrdinalIgnoreCase);
            map.Add("Key", 1);
            var copy = new MultiMap<string, int>(map);
            copy.Add("KEY", 2);
            Assert.Equal(1, copy.KeysCount);
            Assert.Equal(new[] { 1, 2 }, copy["key"]);
        }

        [Fact]
        public void SetAsDictionary_FindsKeysByValue_AndStoresTheNewValue()
        {
            // A root object of a fresh VersionedModel serves as the holder of the set.
            var set = new KeyValueSet(new VersionedModel().CreateRoot());
            var entry = set.SetInDictionary("key", "one");
            // new string(...) builds a separate instance with equal text, so the same entry is
            // returned only if keys are compared by value rather than by reference.
            Assert.Same(entry, set.SetInDictionary(new string("key".ToCharArray()), "two"));
            Assert.Equal(1, set.Count);
            string value;
            Assert.True(set.TryGetFromDictionary(new string("key".ToCharArray()), out value));
            Assert.Equal("two", value);
        }

        [Fact]
        public void StringIndex_IsBuiltAgainAfterALookupFailed()
        {
            var references = new TUModel().CreateTUControlVariableValues();
            var reference = TUFactory.CreateControlVariableRef(references);
            // A null name makes the lookup throw ArgumentNullException; the lookup after the name
            // is set must still find the reference.
            reference.FullyQualifiedName = null;
            Assert.Throws<ArgumentNullException>(() => references.ControlVariableRefs.GetControlVariableRefByFullyQualifiedName("Engine::Mode"));

            reference.FullyQualifiedName = "Engine::Mode";
            // Runs on another task with a ten-second wait, so a lookup that never returns fails
            // the test instead of hanging it.
            var lookup = Task.Run(() => references.ControlVariableRefs.GetControlVariableRefByFullyQualifiedName("Engine::Mode"));
            Assert.True(lookup.Wait(TimeSpan.FromSeconds(10)));
            Assert.Same(reference, lookup.Result);
        }
    }
}
