/*
 * Gathers validation results in the order SetError is called, wrapping each call in a new
 * ModelValidationResult. Results starts empty and duplicates are kept.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Validation
{
    using System.Collections.Generic;

    internal class ModelValidationResultCollector : IModelValidationResultCollector
    {
        public ModelValidationResultCollector()
        {
            Results = new List<ModelValidationResult>();
        }

        public void SetError(uint validationErrorClass, string errorText, ModelPosition position)
        {
            Results.Add(new ModelValidationResult(validationErrorClass, errorText, position));
        }

        public List<ModelValidationResult> Results { get; set; }
    }
}
