using System.Collections.Generic;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
	/// <summary>
	/// Parameter type (scalar, vector...)
	/// </summary>
	public enum EnumParameterType
	{
		/// <summary>
		/// Unspec is -1, so Scalar is 0.
		/// </summary>
		Unspec = -1,
		Scalar,
		List,
		Set,
		SetList
	} // EnumParameterType
} // namespace Vector.OBVETEC.Models.Parameter.Entities
