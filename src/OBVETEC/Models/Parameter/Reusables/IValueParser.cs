namespace Vector.OBVETEC.Models.Parameter.Reusables
{
	// this interface is for obtaining a typed value out of a string
	// while validating. This should allow type-safe access to the value details
	public interface IValueParser<T>
	{
		// the normal case; parse the value in the way the owner thinks it is and ignore
		// a second parse with the other value
		bool ParseValue(string valueIn, out T valueOut);
	} // IValueParser
} // namespace Vector.OBVETEC.Models.Parameter.Reusables
