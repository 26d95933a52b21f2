/*
 * Gathers validation results: SetError reports one error with a ValidationErrorClass number and a
 * ParameterModelPosition, and Results holds the list.
 */
using System.Collections.Generic;

namespace Vector.OBVETEC.Models.Parameter.Validation
{
	public interface IModelValidationResultCollector
	{
		/// <summary>
		/// Callers that omit resultDepth get Weak rather than the enum's default Unspec.
		/// </summary>
		void SetError(uint validationErrorClass, string errorText, ParameterModelPosition modelPosition, ValidationResultDepth resultDepth = ValidationResultDepth.Weak);

		List<ModelValidationResult> Results { get; set; }
	} // IModelValidationResultCollector
} // namespace Vector.OBVETEC.Models.Parameter.Validation
