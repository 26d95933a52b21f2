/*
 * Read-only view of one control-variable value in integer, double, string or byte form, with hex
 * and raw flags and a persistency GUID.
 */
using System.Collections.Generic;

namespace Vector.OBVETEC.Models.Parameter.ModelCommon
{
	public interface IControlVariableValue
	{
		int IntegerValue { get; }
		double DoubleValue { get; }
		string StringValue { get; }
		bool IsHexValue { get; }
		bool IsRawValue { get; }
		IList<byte> DataValue { get; }
		string PersistencyGuid { get; }
	}
} // namespace Vector.OBVETEC.Models.Parameter.ModelCommon
