/*
 * Checks a symbol's persisted string against a parameter value type, giving success as the result
 * and any error text through out.
 */
using Vector.OBVETEC.Models.Parameter.Entities;

namespace Vector.OBVETEC.Models.Parameter.Validation
{
	public interface ISymbolValidator
	{
		bool ValidateSymbolValue(string persistenceString, EnumParameterValueType type, out string error);
	} // ISymbolValidator
} // namespace Vector.OBVETEC.Models.Parameter.Validation
