namespace Vector.OBVETEC.Models.Parameter.Entities
{
	/// <summary>
	/// Parameter value type (integer etc.)
	/// </summary>
	/// <remarks>Do not re-order, this is the same as the internal types...</remarks>
	public enum EnumParameterValueType
	{
		/// <summary>
		/// Numeric values follow declaration order from Unspec as 0, so reordering or inserting
		/// changes every later value.
		/// </summary>
		Unspec = 0,
		Integer,
		Float,
		String,
		Data,
		Signal,
		EnvvarInt,
		EnvvarFloat,
		EnvvarString,
		EnvvarData,
		SysvarInt,
		SysvarLongLong,
		SysvarFloat,
		SysvarString,
		SysvarData,
		SysvarIntArray,
		SysvarFloatArray,
		Network,
		Node,
		Message,
		FrFrame,
		PDU,
		FrPDU,
		Auto
	} // EnumParameterValueType
} // namespace Vector.OBVETEC.Models.Parameter.Entities
