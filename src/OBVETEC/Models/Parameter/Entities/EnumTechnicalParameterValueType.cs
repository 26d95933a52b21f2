namespace Vector.OBVETEC.Models.Parameter.Entities
{
	/// <summary>
	/// Technical datatype of a parameter value. Provided by the plugin, e.g. while 
	/// importing existing data.
	/// </summary>
	public enum EnumTechnicalParameterValueType
	{
		/// <summary>
		/// Unspec is 0, the default value of this enum.
		/// </summary>
		Unspec,
		Int32,
		UInt32,
		Int64,
		UInt64,
		Int64Ex
	} // EnumTechnicalParameterValueType
} // namespace Vector.OBVETEC.Models.Parameter.Entities
