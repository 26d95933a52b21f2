namespace Vector.OBVETEC.Models.Parameter.Entities
{
	/// <summary>
	/// Symbolic value source type.
	/// </summary>
	public enum EnumSymbolicValueSourceType
	{
		/// <summary>
		/// Values are explicit; None is 0, the default of the enum.
		/// </summary>
		None	= 0,
		Signal	= 1,
		EnvVar	= 2,
		SysVar	= 3
	} // EnumSymbolicValueSourceType
} // namespace Vector.OBVETEC.Models.Parameter.Entities
