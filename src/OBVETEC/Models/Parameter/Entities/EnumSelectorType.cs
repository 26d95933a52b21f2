using System;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
	/// <summary>
	/// Selector type.
	/// </summary>
	public enum EnumSelectorType
	{
		/// <summary>
		/// Values are explicit, so reordering does not change them.
		/// </summary>
		Unspec = 0,
		Integer = 1,
		String = 2,
		ControlVarDep = 3
	} // EnumSelector
} // namespace Vector.OBVETEC.Models.Parameter.Entities
