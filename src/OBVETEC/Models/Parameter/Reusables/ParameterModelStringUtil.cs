using System;
using System.Globalization;

namespace Vector.OBVETEC.Models.Parameter.Reusables
{
	/// <summary>
	/// Reads and writes the decimal and hex ("0x…") integer forms of parameter values and selectors.
	/// </summary>
	public static class ParameterModelStringUtil
	{
		private const string HexPrefix = "0x";

		/// <summary>
		/// The hex digits after a "0x" or "0X" prefix, or null when the string has no such prefix.
		/// </summary>
		private static string GetHexDigits(string value)
		{
			if (value == null)
			{
				return null;
			}
			var trimmed = value.Trim();
			return trimmed.StartsWith(HexPrefix, StringComparison.OrdinalIgnoreCase) ? trimmed.Substring(HexPrefix.Length) : null;
		}

		/// <summary>
		/// Reads a 32-bit hex value; 0x80000000 to 0xFFFFFFFF give negative values.
		/// </summary>
		public static bool IsHexValue(string value, out int intValue)
		{
			uint uintValue = 0;
			var digits = GetHexDigits(value);
			var result = digits != null && uint.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uintValue);
			intValue = unchecked((int)uintValue);
			return result;
		}

		/// <summary>
		/// Reads a 64-bit hex value; isUInt64 is set when it only fits an unsigned 64-bit integer.
		/// </summary>
		public static bool IsHexValue(string value, out long longValue, out bool isUInt64)
		{
			ulong ulongValue = 0;
			var digits = GetHexDigits(value);
			var result = digits != null && ulong.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out ulongValue);
			longValue = unchecked((long)ulongValue);
			isUInt64 = result && ulongValue > long.MaxValue;
			return result;
		}

		/// <summary>
		/// Reads a decimal 64-bit value; isUInt64 is set when it only fits an unsigned 64-bit integer.
		/// </summary>
		public static bool TryParse(string value, out long longValue, out bool isUInt64)
		{
			ulong ulongValue;
			isUInt64 = false;
			if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue))
			{
				return true;
			}
			if (ulong.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out ulongValue))
			{
				longValue = unchecked((long)ulongValue);
				isUInt64 = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Writes the value as "0x" with upper-case hex digits; a negative value that is no unsigned
		/// 64-bit value is written in 32 bits when it fits them.
		/// </summary>
		public static string ConvertToHex(long value, bool isUInt64)
		{
			if (!isUInt64 && value < 0 && value >= int.MinValue)
			{
				return HexPrefix + unchecked((uint)value).ToString("X", CultureInfo.InvariantCulture);
			}
			return HexPrefix + unchecked((ulong)value).ToString("X", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Hands the 32-bit hex value in its written form ("0x" and upper-case digits) to the setter.
		/// </summary>
		public static void NormalizeHexValue_Int32(string value, Action<string> setNormalizedValue)
		{
			int intValue;
			if (IsHexValue(value, out intValue))
			{
				setNormalizedValue(HexPrefix + unchecked((uint)intValue).ToString("X", CultureInfo.InvariantCulture));
			}
		}
	}
}
