/*
 * Strength of a validation result; Unspec is 0, the enum's default.
 */
namespace Vector.OBVETEC.Models.Parameter.Validation
{
	public enum ValidationResultDepth
	{
		Unspec,
		Strong,
		Weak
	}; // ValidationResultDepth
} // namespace Vector.OBVETEC.Models.Parameter.Validation
