using System.Collections.Generic;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Validation
{
	/// <summary>
	/// Same numeric classes as the parameter validation class, which adds ModelWarning and
	/// ModelInfo.
	/// </summary>
	public static class ValidationErrorClass
	{
		// format errors, to be checked first
		public const uint FormatError = 0;

		// semantic/logical errors, to be checked after the isValid check passed
		public const uint ModelError = 1;
	}; // ValidationErrorClass

	public interface IModelValidationResultCollector
	{
		/// <summary>
		/// The class is one of the ValidationErrorClass constants.
		/// </summary>
		void SetError(uint validationErrorClass, string errorText, ModelPosition position);

		List<ModelValidationResult> Results { get; set; }
	} // IModelValidationResultCollector
} // namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Validation
