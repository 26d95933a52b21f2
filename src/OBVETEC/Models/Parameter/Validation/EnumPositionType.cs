namespace Vector.OBVETEC.Models.Parameter.Validation
{
	/// <summary>
	/// This type is used to determine the origin of the error. In detail there is an info of where the error
	/// so the editor has the chance to refer to it as well.
	/// </summary>
	public enum EnumPositionType
	{
		/// <summary>
		/// Tells the editor which part of a parameter a validation error belongs to.
		/// </summary>
		Name,
		Namespace,
		SubParameterName,
		Value,
		Selector,
		SelectorType,
		Section,
		ValueNotSet,
		InvalidFile // extension for invalid config file or folder...
	}; // EnumPosition
} // namespace Vector.OBVETEC.Models.Parameter.Validation
