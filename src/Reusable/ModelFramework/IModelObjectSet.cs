using System.Collections.Generic;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Tells whether a set holds owned children or links to objects owned elsewhere.
	/// </summary>
	internal enum ReferenceType
	{
		Unspec = 0,
		Child = 1,
		Link = 2
	} // ReferenceType

	/// <summary>
	/// Implemented by model object sets, a restricted collection of object classes. See ModelObjectSet<T_ModelObject>.
	/// </summary>
	public interface IModelObjectSet
	{
		/// <summary>
		/// Common non-generic view of sets; master sets own their objects.
		/// </summary>
		void Clear();
		int Count { get; }
		ModelObject ObjectSetHolder { get; }
		bool IsMasterObjectSet { get; }
		IEnumerator<ModelObject> GetEnumerator();
	} // IModelObjectSet
} // namespace Vector.Reusable.ModelFramework
