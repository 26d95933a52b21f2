/*
 * Validation findings are stored as ModelValidationResult entries, each holding an error class,
 * text, model position and depth; the collector appends one per SetError call to Results, in call
 * order.
 */
using System.Collections.Generic;

namespace Vector.OBVETEC.Models.Parameter.Validation
{
    public class ModelValidationResult
    {
        public uint ValidationErrorClass
        {
            get;
            private set;
        }

        public ParameterModelPosition ModelPosition { get; set; } = null;
        public string ErrorText { get; set; } = string.Empty;
        /// <summary>
        /// Depth is a public field that defaults to Weak, but the constructor always overwrites it.
        /// </summary>
        public ValidationResultDepth Depth = ValidationResultDepth.Weak;

        internal ModelValidationResult(uint validationErrorClass, string errorText, ParameterModelPosition modelPosition, ValidationResultDepth depth)
        {
            this.ValidationErrorClass = validationErrorClass;
            this.ModelPosition = modelPosition;
            this.ErrorText = errorText;
            this.Depth = depth;
        }
    }

    internal class ModelValidationResultCollector : IModelValidationResultCollector
    {
        public ModelValidationResultCollector()
        {
            Results = new List<ModelValidationResult>();
        }

        public void SetError(uint validationErrorClass, string errorText, ParameterModelPosition modelPosition, ValidationResultDepth resultDepth = ValidationResultDepth.Weak)
        {
            // The result gets a new ParameterModelPosition built from the passed one, not the
            // caller's object itself.
            this.Results.Add(new ModelValidationResult(validationErrorClass, errorText, new ParameterModelPosition(modelPosition), resultDepth));
        }

        /// <summary>
        /// The setter is public, so SetError adds to whichever list is current.
        /// </summary>
        public List<ModelValidationResult> Results { get; set; }
    }
}
