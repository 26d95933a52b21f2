/*
 * Carries one validation finding: an error class code, the error text and the ModelPosition it
 * refers to. The error class is fixed once the internal constructor sets it.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Validation
{
    public class ModelValidationResult
    {
        public uint ValidationErrorClass { get; private set; }
        public ModelPosition ModelPosition { get; set; }
        public string ErrorText { get; set; }

        internal ModelValidationResult(uint validationErrorClass, string errorText, ModelPosition position)
        {
            this.ValidationErrorClass = validationErrorClass;
            this.ModelPosition = position;
            ErrorText = errorText;
        }
    }
}
