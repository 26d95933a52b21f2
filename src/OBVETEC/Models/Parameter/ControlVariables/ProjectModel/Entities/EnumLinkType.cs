/*
 * Names the kinds of link between control-variable project-model entities; Unspec is -1, so the
 * first real kind, ControlVariable2Namespace, has the value 0.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
	/// <summary>
	/// Linktypes for CVModel.
	/// </summary>
	public enum EnumLinkType
	{
		Unspec = -1,
		ControlVariable2Namespace,
		ControlVariableValue2DependentValues,
		ControlVariableValue2ImplyingValues,
		ControlVariable2TUStartValue,
		ControlVariableValue2EnumValue,
	} // EnumLinkType
} // namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
