namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
{
	/// <summary>
	/// Link type of objects of the TUModel.
	/// </summary>
	public enum EnumLinkType
	{
		/// <summary>
		/// Unspec is -1, so ControlVariableRef2TUStartValue is 0.
		/// </summary>
		Unspec = -1,
		ControlVariableRef2TUStartValue
	} // EnumLinkType
} // namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
