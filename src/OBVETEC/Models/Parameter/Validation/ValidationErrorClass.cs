namespace Vector.OBVETEC.Models.Parameter.Validation
{
	/// <summary>
	/// Lower classes are checked first: FormatError before ModelError, ModelWarning blocks export
	/// only, ModelInfo blocks nothing.
	/// </summary>
	public static class ValidationErrorClass
	{
		// format errors, to be checked first
		public const uint FormatError = 0;

		// semantic/logical errors, to be checked after the isValid check passed
		public const uint ModelError = 1;

		// "soft" model errors; errors which don't invalidate the (in-memory) model per se but export should be disallowed.
		// (class added in an ad hoc way to avoid complicated checks in the VSI import.)
		public const uint ModelWarning = 2;

		// intended for errors which neither invalidate the in-memory model nor export.
		public const uint ModelInfo = 3;
	}; // ValidationErrorClass
} // namespace Vector.OBVETEC.Models.Parameter.Validation
