using System;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// An object of a set and its new index in the set.
	/// </summary>
	public class IndexChangedEventArgs<T_ModelObject> : EventArgs
	{
		public IndexChangedEventArgs(T_ModelObject modelObject, int newIndex)
		{
			ModelObject = modelObject;
			NewIndex = newIndex;
		}

		public T_ModelObject ModelObject { get; private set; }

		public int NewIndex { get; private set; }
	}
}
