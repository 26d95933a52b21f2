namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
	/// <summary>
	/// CV value type. Type of this value at the time. For all values, this value might differ dependending on context. This is
	/// essential when validating.
	/// </summary>
	public enum EnumControlVariableValueType
	{
		/// <summary>
		/// Type the value has at validation time; the same value may take a different type in
		/// another context.
		/// </summary>
		Integer, Double, String, Data
	}
} // namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
