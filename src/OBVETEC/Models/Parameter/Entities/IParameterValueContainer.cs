/*
 * Read-only view of a parameter value's type, its technical storage type (Int32 up to Int64Ex) and
 * the ValueAutoType flag.
 */
using System;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
	public interface IParameterValueContainer
	{
		EnumParameterValueType ValueType { get; }
		EnumTechnicalParameterValueType TechnicalValueType { get; }
		bool ValueAutoType { get; }
	}; // IParameterValueContainer
} // namespace Vector.OBVETEC.Models.Parameter.Entities
