/*
 * Keeps non-null keys in a Dictionary, which rejects null, and keeps the null key's value in a
 * separate field. A list records every key, null included, in the order of first insertion.
 */
using System;
using System.Collections.Generic;

namespace Vector.OBVETEC.Models.Parameter.Reusables
{
	/// <summary>
	/// A dictionary that also takes null as a key; its keys are listed in the order they were added.
	/// </summary>
	public class NullableDictionary<TKey, TValue> where TKey : class
	{
		private readonly Dictionary<TKey, TValue> mValues = new Dictionary<TKey, TValue>();
		private readonly List<TKey> mKeys = new List<TKey>();
		private TValue mNullKeyValue;

		public bool ContainsKey(TKey key)
		{
			// A null key counts as present only when the key list holds null.
			return key == null ? mKeys.Contains(null) : mValues.ContainsKey(key);
		}

		public void Add(TKey key, TValue value)
		{
			if (ContainsKey(key))
			{
				throw new ArgumentException("An item with the same key has already been added.");
			}
			this[key] = value;
		}

		public TValue this[TKey key]
		{
			get
			{
				if (!ContainsKey(key))
				{
					throw new KeyNotFoundException();
				}
				return key == null ? mNullKeyValue : mValues[key];
			}
			set
			{
				if (!ContainsKey(key))
				{
					// Overwriting an existing key keeps its first position in Keys.
					mKeys.Add(key);
				}
				if (key == null)
				{
					mNullKeyValue = value;
				}
				else
				{
					mValues[key] = value;
				}
			}
		}

		public IList<TKey> Keys
		{
			get { return mKeys.AsReadOnly(); }
		}
	}
}
