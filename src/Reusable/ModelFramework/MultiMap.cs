using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Vector.Reusable.ModelFramework
{
    /// <summary>This class represents a mapping from one key to a multiple values.</summary>
    /// <remarks>A key like Canbus Signal would be mapped to multiple Description Container values.</remarks>
    /// <typeparam name="T_Key">The type of all keys.</typeparam>
    /// <typeparam name="T_Value">The type of all values.</typeparam>
    public class MultiMap<T_Key, T_Value>
    {
        // Data Members
        protected readonly Dictionary<T_Key, List<T_Value>> mDictKey2Values = null;

        /// <summary>Default constructor.</summary>
        public MultiMap()
        {
            // Initialize dictionary.
            this.mDictKey2Values = new Dictionary<T_Key, List<T_Value>>();
        }

        /// <summary>Constructor taking a EqualityComparer instance.</summary>
        /// <param name="comparer">an instance that describes how to compare T_Key instances for equality</param>
        public MultiMap(IEqualityComparer<T_Key> comparer)
        {
            // Initialize dictionary.
            this.mDictKey2Values = new Dictionary<T_Key, List<T_Value>>(comparer);
        }

        /// <summary>Copy constructor.</summary>
        /// <param name="other">The other MultiMap to be copied.</param>
        public MultiMap(MultiMap<T_Key, T_Value> other)
        {
            // Initialize dictionary.
            this.mDictKey2Values = new Dictionary<T_Key, List<T_Value>>(other.KeysCount, other.mDictKey2Values.Comparer);

            // Copy entries from other MultiMap.
            foreach(var pair in other.mDictKey2Values) this.mDictKey2Values.Add(pair.Key, pair.Value.ToList());
        }

        // Methods
        /// <summary>
        /// Add a new key-value pair to the MultiMap.
        /// </summary>
        /// <remarks>This method will create a list of values for a key that is not yet in the MultiMap.</remarks>
        /// <param name="key">The key that should be added.</param>
        /// <param name="value">The value to be added to the key (may already contain value).</param>
        public void Add(T_Key key, T_Value value)
        {
            // Check if key is already in dictionary.
            List<T_Value> listofKey = null;
            if(this.mDictKey2Values.TryGetValue(key, out listofKey))
                // Add the value to the key.
                listofKey.Add(value);

            else
            {
                // Instantiate a new List and add value.
                listofKey = new List<T_Value>() { value };

                // Add key to dictionary with new list.
                this.mDictKey2Values[key] = listofKey;
            }// if Key is not present
        }// method Add(T_Key, T_Value)

        /// <summary>
        /// Merges this MultiMap with another MultiMap.
        /// </summary>
        /// <param name="other">The other MultiMap to be merged with this MultiMap.</param>
        public void AddRange(MultiMap<T_Key, T_Value> other)
        {
            // This resolves to the overload taking a key and value list, so values are appended
            // one by one into this map's own lists and no list is shared with the other map. Keys
            // whose list is empty in the other map add nothing here.
            foreach (var pair in other.mDictKey2Values)
                this.Add(pair);
        }// method AddRange(MultiMap<T_Key, T_Value>)

        /// <summary>
        /// Merges this MultiMap with one Key associated with multiple values.
        /// </summary>
        /// <param name="key">The key to which the values should be added.</param>
        /// <param name="values">The values to be added to the key.</param>
        public void AddRange(T_Key key, IEnumerable<T_Value> values)
        {
            // Unlike Add, this creates the key even when values is empty, leaving it with an empty
            // list.
            List<T_Value> listofKey = null;
            if(!this.mDictKey2Values.TryGetValue(key, out listofKey))
            {
                listofKey = new List<T_Value>();
                // Add key to dictionary with new list.
                this.mDictKey2Values[key] = listofKey;
            }
            // Values are appended in order after any existing ones, and duplicates are kept.
            listofKey.AddRange(values);
        }

        /// <summary>
        /// Add a new key-value pair to the MultiMap.
        /// </summary>
        /// <remarks>This method will create a list of values for a key that is not yet in the MultiMap.</remarks>
        /// <param name="keyValuePair">The key-value pair that should be added.</param>
        public void Add(KeyValuePair<T_Key, T_Value> keyValuePair)
        {
            // Add the key-value pair.
            this.Add(keyValuePair.Key, keyValuePair.Value);
        }

        /// <summary>
        /// Add a new key->List of values to the MultiMap.
        /// </summary>
        /// <param name="keyValueListPair">The key-value pair that should be added.</param>
        public void Add(KeyValuePair<T_Key, List<T_Value>> keyValueListPair)
        {
            // Add the key-value pair individually.
            foreach(var value in keyValueListPair.Value) this.Add(keyValueListPair.Key, value);
        }// method Add(KeyValuePair<T_Key, List<T_Value>>)

        /// <summary>
        /// Remove a key and all values that are mapped to the key from the MultiMap.
        /// </summary>
        /// <param name="key">The key that should be removed.</param>
        public void Remove(T_Key key)
        {
            // Check if key is in dictionary.
            if (this.mDictKey2Values.ContainsKey(key))
                // Remove key and all values mapped onto it from the dictionary.
                this.mDictKey2Values.Remove(key);
        }

        /// <summary>
        /// Remove a specific value associated with a given key from the MultiMap.
        /// </summary>
        /// <param name="key">The key for which the value should be removed.</param>
        /// <param name="value">The value that should be removed.</param>
        public void RemoveValue(T_Key key, T_Value value)
        {
            // Only the first occurrence is removed, and the key is dropped only once its list is
            // empty.
            if (this.mDictKey2Values.ContainsKey(key) && this.mDictKey2Values[key].Contains(value))
            {
                // Remove value from key.
                this.mDictKey2Values[key].Remove(value);

                // Remove key if no values are left
                if (!this.mDictKey2Values[key].Any()) this.Remove(key);
            }
        }// method RemoveValue(T_Key, T_Value)

        /// <summary>
        /// Remove a specific value associated with (one or more) keys from the MultiMap.
        /// </summary>
        /// <remarks>
        /// This method will remove a value from <b>all</b> keys that contain the given value in their list.
        /// </remarks>
        /// <param name="value">The value that should be removed.</param>
        public void RemoveValue(T_Value value)
        {
            var KeysToRemove = new List<T_Key>();
            foreach (var Key_Values in this.mDictKey2Values)
            {
                var Key = Key_Values.Key;
                var Values = Key_Values.Value;
                if(Values.Contains(value))
                {
                    // List.Remove drops only the first match, so duplicates survive: [a, a, b]
                    // becomes [a, b], and the key stays.
                    Values.Remove(value);
                    if (!Values.Any())
                        KeysToRemove.Add(Key);
                }
            }

            // Keys are removed only after the loop, because removing from the dictionary while
            // enumerating it throws InvalidOperationException. Changing the value lists inside the
            // loop leaves the dictionary itself unchanged.
            KeysToRemove.ForEach(this.Remove);
        }// method RemoveValue(T_Value)

        // Properties
        /// <summary>Get all keys of the MultiMap.</summary>
        public IEnumerable<T_Key> Keys { get { return this.mDictKey2Values.Keys; } }
        /// <summary>Get the number of keys in the MultiMap.</summary>
        public int KeysCount { get { return this.mDictKey2Values.Keys.Count; } }
        /// <summary>Get all values of the MultiMap.</summary>
        /// <remarks>The values of all keys are collected into a new list.</remarks>
        public IEnumerable<T_Value> Values
        {
            get
            {
                // This is a snapshot: later changes to the map are not reflected, values appearing
                // under several keys appear several times, and order follows dictionary
                // enumeration.
                var allValues = new List<T_Value>();
                foreach (var valueList in this.mDictKey2Values.Values) allValues.AddRange(valueList);
                return allValues;
            }
        }

        /// <summary>Get all values associated with a given key.</summary>
        /// <remarks>For a non-existing key, the key is added with a new, empty list to the MultiMap.</remarks>
        /// <param name="key">The key for which the values should be retrieved.</param>
        public IList<T_Value> this[T_Key key]
        {
            // Reading a missing key inserts it with an empty list, so ContainsKey then returns
            // true and KeysCount grows by one until Remove or Clear drops it.
            get
            {
                List<T_Value> listedValues = null;

                // Check if key is already in dictionary.
                if (this.mDictKey2Values.TryGetValue(key, out listedValues))
                    return listedValues;

                // Add key to dictionary with empty list and return it.
                else
                {
                    var newList = new List<T_Value>();
                    this.mDictKey2Values.Add(key, newList);
                    // The returned list is the stored one, so callers change the map through it;
                    // emptying it by hand leaves the key in place.
                    return newList;
                }
            }// getter this[T_Key]
        }// indexer this[T_Key]

        /// <summary>Clear the MultiMap.</summary>
        public void Clear()
        {
            // Lists handed out earlier by the indexer stay with their holders but are no longer
            // part of the map.
            this.mDictKey2Values.Clear();
        }

        /// <summary>Checks if a key is stored in the MultiMap.</summary>
        /// <param name="key">The key to be checked.</param>
        /// <returns>True if the key exists.</returns>
        public bool ContainsKey(T_Key key)
        {
            // This is also true for keys holding an empty list, as created by the indexer or by
            // AddRange with no values.
            return this.mDictKey2Values.ContainsKey(key);
        }

        /// <summary>Checks if the value is stored in the MultiMap for a certain key.</summary>
        /// <param name="key">The key for which part the check should be done.</param>
        /// <param name="value">The value to be checked.</param>
        /// <returns>True if key exists and the value is stored for the key.</returns>
        public bool ContainsValue(T_Key key, T_Value value)
        {
            // Keys use the dictionary's comparer, while values are compared with the default
            // equality of T_Value.
            return this.mDictKey2Values.ContainsKey(key) && this.mDictKey2Values[key].Contains(value);
        }// method ContainsValue(T_Key, T_Value)
    }// class MultiMap
}// namespace
