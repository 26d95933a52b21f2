using System.Collections.Generic;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Creates a read-only index mapping a unique key to objects 
	/// </summary>
	public class UniqueKeyIndex<T_ModelObject> where T_ModelObject : ModelObject
	{
		private readonly Dictionary<int, T_ModelObject> mUniqueKeyIndex = new Dictionary<int, T_ModelObject>();

		public UniqueKeyIndex(IEnumerable<T_ModelObject> objectsForIndex)
		{
			foreach(T_ModelObject modelObject in objectsForIndex)
			{
				// Dictionary.Add throws on a duplicate key, so two objects sharing a UniqueKey
				// make the constructor fail.
				mUniqueKeyIndex.Add(modelObject.State.UniqueKey, modelObject);
			}
		}

		/// <summary>
		/// Gets the objects by unique key.
		/// </summary>
		/// <returns>Returns null if no object with the given unique key is found.</returns>
		public T_ModelObject GetObjectByUniqueKey(int uniqueKey)
		{
			T_ModelObject modelObject;
			// TryGetValue leaves the out value at default on a miss, which is null for this
			// class-constrained type.
			mUniqueKeyIndex.TryGetValue(uniqueKey, out modelObject);
			return modelObject;
		}
	}
}
