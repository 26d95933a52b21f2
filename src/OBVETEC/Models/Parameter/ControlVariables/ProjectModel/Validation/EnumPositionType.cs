using System.Linq;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Validation
{
	// position type for validation results...
	// in an ideal world, we get this from the gui interface (e.g. the panel enum)
	public enum EnumPositionType
	{
		/// <summary>
		/// Tells the editor which part of a control variable a validation result belongs to.
		/// </summary>
		Name,
		TUStartValue,
		ValueTable,
		RestrictionRange,
		RestrictionListOfValidValues,
		Dependencies
	}; // EnumPosition
} // namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Validation
