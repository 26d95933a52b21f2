using System;
using System.Globalization;

namespace Vector.OBVETEC.Models.Parameter.Reusables
{
	/// <summary>
	/// The value parsers for the number forms of parameter files, all culture-invariant.
	/// </summary>
	public static class StandardValueParsers
	{
		public static readonly IValueParser<int> Int32 = new ValueParser<int>((string valueIn, out int valueOut) =>
			int.TryParse(valueIn, NumberStyles.Integer, CultureInfo.InvariantCulture, out valueOut));

		public static readonly IValueParser<uint> UInt32 = new ValueParser<uint>((string valueIn, out uint valueOut) =>
			uint.TryParse(valueIn, NumberStyles.Integer, CultureInfo.InvariantCulture, out valueOut));

		/// <summary>
		/// Hex digits after a "0x" prefix.
		/// </summary>
		public static readonly IValueParser<uint> UInt32_Hex = new ValueParser<uint>((string valueIn, out uint valueOut) =>
		{
			int intValue;
			var result = ParameterModelStringUtil.IsHexValue(valueIn, out intValue);
			valueOut = unchecked((uint)intValue);
			return result;
		});

		/// <summary>
		/// A comma is read as the decimal point, as the parameter reader does.
		/// </summary>
		public static readonly IValueParser<double> Double = new ValueParser<double>((string valueIn, out double valueOut) =>
		{
			valueOut = 0.0;
			return valueIn != null && double.TryParse(valueIn.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out valueOut);
		});

		private delegate bool ParseFunction<T>(string valueIn, out T valueOut);

		private class ValueParser<T> : IValueParser<T>
		{
			private readonly ParseFunction<T> mParseFunction;

			public ValueParser(ParseFunction<T> parseFunction)
			{
				mParseFunction = parseFunction;
			}

			public bool ParseValue(string valueIn, out T valueOut)
			{
				return mParseFunction(valueIn, out valueOut);
			}
		}
	}
}
