/*
 * Converts the text of parameter values into their typed fields and chooses the value type that
 * fits a set of texts. The SetValue overloads first find or create the dependency for the given
 * selector and pad it with value slots. InternalSetValue then writes the text and calls
 * SetSpecificParameterType, which parses it by the list's value type into integer, float, data or
 * string fields. Type guessing starts from a list of allowed types, removes each type that a value
 * rules out and returns the first type left. A parallel routine does the same for technical
 * integer widths. Symbolic values carry a known prefix and an underscore; the prefix is stripped
 * and recorded as their source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;

using Vector.OBVETEC.Models.Parameter.Reusables;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    public class ParameterValueConvert
    {
        /// <summary>
        /// These prefixes are recognized before the first underscore of a Float or Integer text:
        /// "VtSv_x" maps to SysVar, "VtSig_x" to Signal and "VtEv_x" to EnvVar, leaving "x" as the
        /// value.
        /// </summary>
        private const string ValueTablePrefixSV = "VtSv";
        private const string ValueTablePrefixSignal = "VtSig";
        private const string ValueTablePrefixEV = "VtEv";

        /// <summary>
        /// Order matters because the type guessers return the first type still left: Unspec wins
        /// only when nothing ruled it out, and Integer is preferred over Data, Float and String.
        /// </summary>
        private static readonly ReadOnlyCollection<EnumParameterValueType> sAllTypes = new ReadOnlyCollection<EnumParameterValueType>(new List<EnumParameterValueType>
            {
                EnumParameterValueType.Unspec,
                EnumParameterValueType.Integer,
                EnumParameterValueType.Data,
                EnumParameterValueType.Float,
                EnumParameterValueType.String
            });

        public static string ToString(ParameterValue parameterValue)
        {
            switch (parameterValue.ValueType)
            {
                case EnumParameterValueType.Integer:
                    // A value flagged as unsigned 64-bit is stored in the signed field and
                    // reinterpreted here, so an IntegerValue of -1 prints as 18446744073709551615.
                    return parameterValue.IsUInt64Value ? unchecked((ulong)(parameterValue.IntegerValue)).ToString(CultureInfo.InvariantCulture) : parameterValue.IntegerValue.ToString(CultureInfo.InvariantCulture);

                case EnumParameterValueType.String:
                    return parameterValue.StringValue;

                case EnumParameterValueType.Float:
                    // Shows at most two decimals and drops trailing zeros: 3.14159 gives "3.14"
                    // and 2.0 gives "2".
                    return parameterValue.DoubleValue.ToString("0.##", CultureInfo.InvariantCulture);

                // Any other type, Data included, shows the text as it was entered.
                default:
                    return parameterValue.OriginalStringValue;
            }
        }

        public static void SetValue(Parameter parameter, string value)
        {
            if (null == parameter)
            {
                return;
            }

            ParameterValueDependency dependency;
            // A parameter without a dependency gets one holding an empty value, so that the
            // comparison below and InternalSetValue find a value at position 0.
            if (!parameter.ParameterValueDependencies.Any())
            {
                dependency = parameter.ParameterValueDependencies.CreateAndAdd();
                dependency.CreateParameterValue();
            }
            else
            {
                dependency = parameter.ParameterValueDependencies[0];
            }

            // Unchanged text returns early, so a repeated call does not convert the value again.
            if (dependency.Value.OriginalStringValue == value)
            {
                return;
            }
            // Index 0 and a null selector make InternalSetValue write to the single value of the
            // first dependency.
            InternalSetValue(parameter, 0, value, null);
        }

        public static void SetValue(Parameter parameter, string value, Selector selector)
        {
            if (null == parameter)
            {
                return;
            }

            ParameterValueDependency dependency = null;
            // Takes the first dependency bound to this selector; a null selector matches a
            // dependency that has no selector.
            foreach (ParameterValueDependency paraDep in parameter.ParameterValueDependencies)
            {
                if (paraDep.Selector != selector)
                {
                    continue;
                }
                dependency = paraDep;
                break;
            }
            // The dependency is created before InternalSetValue runs, because that method only
            // looks it up by its position among the dependencies.
            if (dependency == null)
            {
                dependency = parameter.ParameterValueDependencies.CreateAndAdd();
                dependency.CreateParameterValue();
                dependency.Selector = selector;
            }

            if (dependency.Value.OriginalStringValue == value)
            {
                return;
            }
            InternalSetValue(parameter, 0, value, selector);
        }
        public static void SetValue(ParameterList parameterList, int index, string value)
        {
            if (null == parameterList ||
                index < 0)
            {
                return;
            }
            // Uses the first list dependency and makes one if there is none.
            var dependency = !parameterList.ParameterValueListDependencies.Any() ? ModelObjectFactory.CreateParameterValueListDependency(parameterList) : parameterList.ParameterValueListDependencies[0];
            // Value slots are appended until index exists: writing index 3 into a dependency with
            // one value creates three more, giving four.
            while (index >= dependency.Values.Count)
            {
                ModelObjectFactory.CreateParameterValue(dependency);
            }
            // Unlike the single-parameter overload there is no early return on unchanged text, so
            // the value is converted on every call.
            InternalSetValue(parameterList, index, value, null);
        }
        /// <summary>
        /// Finds or makes the dependency for the selector, using the first one when the selector is
        /// null, pads its values up to index and stores the text there.
        /// </summary>
        public static void SetOriginalStringValue(ParameterList parameterList, int index, Selector selector, string value)
        {
            if (null == parameterList ||
                index < 0)
            {
                return;
            }
            ParameterValueListDependency dependency = null;
            if (selector == null)
            {
                dependency = !parameterList.ParameterValueListDependencies.Any() ? ModelObjectFactory.CreateParameterValueListDependency(parameterList) : parameterList.ParameterValueListDependencies[0];

            }
            else
            {
                dependency = parameterList.ParameterValueListDependencies.FirstOrDefault(p => p.Selector == selector);
                if (dependency == null)
                {
                    dependency = parameterList.ParameterValueListDependencies.CreateAndAdd();
                    dependency.Selector = selector;
                }
            }
            if (dependency == null)
            {
                return;
            }
            // Missing value slots are created; the text goes to the value at index.
            while (index >= dependency.Values.Count)
            {
                ModelObjectFactory.CreateParameterValue(dependency);
            }
            var val = dependency.Values[index];
            if (val == null)
            {
                return;
            }
            // Only the raw text changes here; the typed fields keep their old content because no
            // conversion is run.
            val.OriginalStringValue = value;
        }
        public static void SetValue(ParameterList parameterList, int index, string value, Selector selector)
        {
            // With no selector this sets the value through the plain overload, in the first
            // dependency, and is done.
            if (null == selector)
            {
                SetValue(parameterList, index, value);
                return;
            }
            if (null == parameterList ||
                index < 0)
            {
                return;
            }
            ParameterValueListDependency dependency = null;
            // The matching dependency is found or made and its values padded first, so that the
            // positional lookup in InternalSetValue lands on this dependency and on an existing
            // slot.
            foreach (ParameterValueListDependency paraDep in parameterList.ParameterValueListDependencies)
            {
                if (paraDep.Selector != selector)
                {
                    continue;
                }
                dependency = paraDep;
                break;
            }
            if (dependency == null)
            {
                dependency = parameterList.ParameterValueListDependencies.CreateAndAdd();
                dependency.Selector = selector;
            }

            while (index >= dependency.Values.Count)
            {
                ModelObjectFactory.CreateParameterValue(dependency);
            }
            InternalSetValue(parameterList, index, value, selector);
        }

        public static void SetValue(IParameterList parameter, string value)
        {
            // Only Parameter and ParameterList are handled, and any other implementation leaves
            // everything unchanged. A list is written at index 0 without a selector.
            var param = parameter as Parameter;
            if (null != param)
            {
                SetValue(param, value);
                return;
            }
            var paramList = parameter as ParameterList;
            if (null != paramList)
            {
                SetValue(paramList, 0, value);
            }
        }

        /// <summary>
        /// Narrows the allowed types value by value. A String value ends the search at once, and
        /// the loop stops as soon as a single candidate remains. Example with all types: "12" is
        /// Integer, which removes Unspec and keeps Data because "12" also reads as one byte. "3.5"
        /// is Float, which removes Integer and Data and leaves Float and String, so Float is
        /// returned.
        /// </summary>
        public static EnumParameterValueType GetBestFittingValueType(IList<string> values, ReadOnlyCollection<EnumParameterValueType> allowedTypes, bool isStructMember)
        {
            var result = new List<EnumParameterValueType>(allowedTypes);
            foreach (var value in values.Where(val => null != val))
            {
                var internalParameterValue = new InternalParameterValue();

                var type = GetBestFittingValueType(value, allowedTypes, ref internalParameterValue);
                // The type is worked out before this skip test. Empty texts of struct members are
                // then ignored, and blank texts yield Unspec, which matches no case and removes
                // nothing.
                if (string.IsNullOrEmpty(value) && isStructMember)
                {
                    continue;
                }
                switch (type)
                {
                    case EnumParameterValueType.Integer:
                        result.Remove(EnumParameterValueType.Unspec);
                        // Data stays possible only if the text also reads as hex byte pairs, as
                        // "1234" does; "123" has odd length and rules Data out.
                        if (!FitsDataType(value, out internalParameterValue.mDataValue))
                        {
                            result.Remove(EnumParameterValueType.Data);
                        }

                        // Hex notation such as "0x1F" or "1Fh" cannot be a float, so Float is
                        // dropped.
                        if (null != value &&
                            (value.StartsWith("0x") || value.EndsWith("h")))
                        {
                            result.Remove(EnumParameterValueType.Float);
                        }
                        break;
                    case EnumParameterValueType.Float:
                        result.Remove(EnumParameterValueType.Unspec);
                        result.Remove(EnumParameterValueType.Integer);
                        result.Remove(EnumParameterValueType.Data);
                        break;
                    case EnumParameterValueType.String:
                        return EnumParameterValueType.String;
                    case EnumParameterValueType.Data:
                        result.Remove(EnumParameterValueType.Unspec);
                        result.Remove(EnumParameterValueType.Integer);
                        result.Remove(EnumParameterValueType.Float);
                        break;
                }

                if (result.Count == 1)
                {
                    break;
                }
            }

            // If every value was skipped or blank, the first allowed type is returned, which is
            // Unspec for the full list.
            return result.Count > 0 ? result[0] : EnumParameterValueType.Unspec;
        }

        public static EnumParameterValueType GetBestFittingValueType(string valueString, ref InternalParameterValue internalParameterValue)
        {
            return GetBestFittingValueType(valueString, sAllTypes, ref internalParameterValue);
        }

        public static EnumParameterValueType GetBestFittingValueType(string valueString, ReadOnlyCollection<EnumParameterValueType> allowedTypes, ref InternalParameterValue internalParameterValue)
        {
            // The out fields are reset first, so a reused object does not carry data from an
            // earlier text.
            internalParameterValue.mIntegerValue = 0;
            internalParameterValue.mDoubleValue = 0.0d;
            internalParameterValue.mStringValue = string.Empty;
            internalParameterValue.mDataValue = null;

            var result = EnumParameterValueType.Unspec;
            if (string.IsNullOrWhiteSpace(valueString))
            {
                return result;
            }

            long integerValue;
            bool isUInt64;
            if (allowedTypes.Contains(EnumParameterValueType.Integer))
            {
                // Integer is tested before Float, so "10" is Integer even though it also parses as
                // a float; the parsed number is not stored in the out object.
                if (ParameterModelStringUtil.TryParse(valueString, out integerValue, out isUInt64) || ParameterModelStringUtil.IsHexValue(valueString, out integerValue, out isUInt64))
                {
                    return EnumParameterValueType.Integer;
                }
            }

            // A comma is taken as the decimal separator, so "1,5" parses as 1.5 under the
            // invariant culture.
            var tmpUsedForDoubleTryParse = valueString.Replace(",", ".");
            if (allowedTypes.Contains(EnumParameterValueType.Float) && double.TryParse(tmpUsedForDoubleTryParse, NumberStyles.Float, CultureInfo.InvariantCulture, out internalParameterValue.mDoubleValue))
            {
                result = EnumParameterValueType.Float;
            }
            else if (allowedTypes.Contains(EnumParameterValueType.Data) && FitsDataType(valueString, out internalParameterValue.mDataValue, true))
            {
                result = EnumParameterValueType.Data;
            }
            else if (allowedTypes.Contains(EnumParameterValueType.String))
            {
                internalParameterValue.mStringValue = valueString;
                result = EnumParameterValueType.String;
            }

            return result;
        }

        /// <summary>
        /// Parses the value's raw text by the requested type and stores the typed result. For Float
        /// and Integer, text that does not parse leaves the typed fields as they were.
        /// </summary>
        public static void SetSpecificParameterType(ParameterValue parameterValue, EnumParameterValueType type)
        {
            string valueString = parameterValue.OriginalStringValue;

            switch (type)
            {
                case EnumParameterValueType.Float:

                    EnumSymbolicValueSourceType valueSourceFloat;
                    // Symbolic prefixes are read only when the type is not set automatically, and
                    // in that case the detected source, None included, is stored on the value.
                    if (!parameterValue.ValueAutoType)
                    {
                        valueSourceFloat = GetValueSourceFromString(ref valueString);
                        parameterValue.SymbolicValueSourceType = valueSourceFloat;
                    }
                    else
                    {
                        valueSourceFloat = EnumSymbolicValueSourceType.None;
                    }

                    if (valueSourceFloat != EnumSymbolicValueSourceType.None)
                    {
                        // A symbolic value keeps the text after the prefix as its string and gets
                        // no number, so "VtSig_Speed" stores "Speed".
                        parameterValue.StringValue = valueString;
                    }
                    else
                    {
                        var tmpUsedForDoubleTryParse = valueString.Replace(",", ".");
                        double tmpDoubleValue;
                        if (double.TryParse(tmpUsedForDoubleTryParse, NumberStyles.Float, CultureInfo.InvariantCulture, out tmpDoubleValue))
                        {
                            parameterValue.DoubleValue = tmpDoubleValue;
                            // The raw text is rewritten in dot form, so "1,5" becomes "1.5".
                            parameterValue.OriginalStringValue = tmpUsedForDoubleTryParse;
                        }
                    }

                    break;

                case EnumParameterValueType.Integer:

                    EnumSymbolicValueSourceType valueSourceInteger;
                    if (!parameterValue.ValueAutoType)
                    {
                        valueSourceInteger = GetValueSourceFromString(ref valueString);
                        parameterValue.SymbolicValueSourceType = valueSourceInteger;
                    }
                    else
                    {
                        valueSourceInteger = EnumSymbolicValueSourceType.None;
                    }

                    if (valueSourceInteger != EnumSymbolicValueSourceType.None)
                    {
                        parameterValue.StringValue = valueString;
                    }
                    else
                    {
                        long tmpInteger;
                        bool tmpIsUInt64;
                        if (ParameterModelStringUtil.TryParse(valueString, out tmpInteger, out tmpIsUInt64))
                        {
                            parameterValue.OriginalStringValue = valueString;
                            parameterValue.IntegerValue = tmpInteger;
                        }
                        // Both parses run and the hex one comes second, so when it succeeds its
                        // value and the reformatted hex text replace whatever the decimal parse
                        // wrote.
                        if (ParameterModelStringUtil.IsHexValue(valueString, out tmpInteger, out tmpIsUInt64))
                        {
                            string tmpConvertedHex = ParameterModelStringUtil.ConvertToHex(tmpInteger, tmpIsUInt64);
                            parameterValue.OriginalStringValue = tmpConvertedHex;
                            parameterValue.IntegerValue = tmpInteger;
                        }
                    }

                    break;

                case EnumParameterValueType.String:

                    parameterValue.StringValue = valueString;
                    break;

                case EnumParameterValueType.Data:

                    IList<byte> dataValue;
                    if (FitsDataType(valueString, out dataValue))
                    {
                        parameterValue.DataValue = dataValue;

                        // Rewrites the text as upper-case byte pairs separated by single spaces,
                        // so "abcd" becomes "AB CD". Spacing is not checked here, so "A BCD" is
                        // accepted as "ABCD".
                        var newValueString = new StringBuilder(dataValue.Count * 3);
                        foreach (byte value in dataValue)
                        {
                            newValueString.AppendFormat("{0:X2} ", value);
                        }
                        parameterValue.OriginalStringValue = newValueString.ToString().TrimEnd();
                    }

                    break;

                default:
                    // Unspec and any unlisted type clear both numbers and keep the text as a
                    // string.
                    parameterValue.IntegerValue = 0;
                    parameterValue.DoubleValue = 0.0;
                    parameterValue.StringValue = valueString;
                    break;
            }
        }

        /// <summary>
        /// Returns the symbolic source named by the text before the first underscore. For
        /// "VtEv_a_b" it returns EnvVar and leaves "a_b" in the text. Null, text without an
        /// underscore and unknown prefixes such as "Foo_Bar" give None and leave the text as it
        /// was.
        /// </summary>
        public static EnumSymbolicValueSourceType GetValueSourceFromString(ref string stringValue)
        {
            if (stringValue == null)
            {
                return EnumSymbolicValueSourceType.None;
            }
            var prefixValue = SeparatePrefixFromValue(stringValue);

            if (prefixValue == null || prefixValue.Length != 2)
            {
                return EnumSymbolicValueSourceType.None;
            }

            // The value text loses its prefix only when the prefix is known.
            if (prefixValue[0] == ValueTablePrefixSV || prefixValue[0] == ValueTablePrefixSignal || prefixValue[0] == ValueTablePrefixEV)
            {
                stringValue = prefixValue[1];
            }

            switch (prefixValue[0])
            {
                case ValueTablePrefixSV:
                    return EnumSymbolicValueSourceType.SysVar;

                case ValueTablePrefixSignal:
                    return EnumSymbolicValueSourceType.Signal;

                case ValueTablePrefixEV:
                    return EnumSymbolicValueSourceType.EnvVar;
            }

            return EnumSymbolicValueSourceType.None;
        }

        private static string[] SeparatePrefixFromValue(string stringValue)
        {
            // Splits at the first underscore only: "VtSv_" gives the prefix and an empty value,
            // and text with no underscore gives null.
            var index = stringValue.IndexOf('_');
            if ((index < 0) || (index >= stringValue.Length))
            {
                return null;
            }
            return new[] { stringValue.Substring(0, index), stringValue.Substring(index + 1, stringValue.Length - index - 1) };
        }

        public static bool SupportsValueTableEntries(EnumParameterValueType type)
        {
            // These are the two types for which SetSpecificParameterType reads symbolic prefixes.
            return type == EnumParameterValueType.Float || type == EnumParameterValueType.Integer;
        }

        public static EnumParameterValueType GetBestFittingValueType(IParameterList parameter)
        {
            if (parameter == null || parameter.GetParameterValueListDependencies == null)
            {
                return EnumParameterValueType.Unspec;
            }

            var tempList = new List<ParameterValue>();
            // Values of all dependencies, for every selector, are pooled so that one type fits
            // them all.
            foreach (IParameterValueDependency dependency in parameter.GetParameterValueListDependencies)
            {
                if (dependency.GetValues != null)
                {
                    tempList.AddRange(dependency.GetValues);
                }
            }

            return GetBestFittingValueType(tempList);
        }

        internal static EnumParameterValueType GetBestFittingValueType(IList<ParameterValue> values)
        {
            if (values == null || values.Count <= 0)
            {
                return EnumParameterValueType.Unspec;
            }

            try
            {
                // Only the first value is checked. Values whose third ancestor is not a
                // ParameterFileSection are treated as struct members, whose empty texts are
                // skipped. An exception anywhere, such as from a null ancestor, gives Unspec.
                bool isParaFileSection = values[0].Parent.Parent.Parent is ParameterFileSection;
                return GetBestFittingValueType(values.Select(val => val.OriginalStringValue).ToList(), sAllTypes, !isParaFileSection);
            }
            catch (Exception)
            {
            }
            return EnumParameterValueType.Unspec;
        }

        /// <summary>
        /// Fills only the field of the given type from the text. Text that does not parse leaves a
        /// zero or empty field, and for Data the list may hold the bytes read before the failure.
        /// </summary>
        internal static InternalParameterValue GetValue(string valueString, EnumParameterValueType valueType)
        {
            var result = new InternalParameterValue();
            long integerValue;
            bool isUInt64;
            string doubleString;
            switch (valueType)
            {
                case EnumParameterValueType.Integer:

                    if (ParameterModelStringUtil.TryParse(valueString, out integerValue, out isUInt64))
                    {
                        result.mIntegerValue = integerValue;
                    }
                    // A hex parse that succeeds overrides the decimal one.
                    if (ParameterModelStringUtil.IsHexValue(valueString, out integerValue, out isUInt64))
                    {
                        result.mIntegerValue = integerValue;
                    }
                    break;

                case EnumParameterValueType.Float:

                    doubleString = valueString.Replace(",", ".");
                    double.TryParse(doubleString, NumberStyles.Float, CultureInfo.InvariantCulture, out result.mDoubleValue);
                    break;

                case EnumParameterValueType.Data:

                    FitsDataType(valueString, out result.mDataValue, true);
                    break;

                case EnumParameterValueType.String:

                    result.mStringValue = valueString;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Narrows a list of candidate integer widths in the same way as the value-type guess, and
        /// a value that fits nothing returns Unspec at once. Int64Ex is never removed, so it is
        /// what remains when the values exclude every other width. A value giving (true, UInt64)
        /// leaves UInt64 and Int64Ex; a later negative Int32 or Int64 then removes UInt64, giving
        /// Int64Ex.
        /// </summary>
        internal static EnumTechnicalParameterValueType GetBestFittingTechnicalType(IList<ParameterValue> values)
        {
            if (values == null || values.Count == 0)
            {
                return EnumTechnicalParameterValueType.Unspec;
            }
            var result = new List<EnumTechnicalParameterValueType>() 
            { 
                EnumTechnicalParameterValueType.Unspec, 
                EnumTechnicalParameterValueType.Int32,
                EnumTechnicalParameterValueType.UInt32,
                EnumTechnicalParameterValueType.Int64,
                EnumTechnicalParameterValueType.UInt64,
                EnumTechnicalParameterValueType.Int64Ex
            };
            foreach (ParameterValue value in values.Where(val => null != val))
            {
                var bestFitted = GetBestFittingTechnicalValueType(value);
                // Empty texts outside a ParameterFileSection are skipped, but only after their
                // type was taken.
                if (string.IsNullOrEmpty(value.OriginalStringValue) && !(value.Parent.Parent.Parent is ParameterFileSection))
                {
                    continue;
                }

                switch (bestFitted.Item2)
                {
                    case EnumTechnicalParameterValueType.Unspec:
                        return EnumTechnicalParameterValueType.Unspec;
                    // Item1 tells whether the value is non-negative. For example, (true, Int32)
                    // removes Unspec, then (false, Int32) removes UInt32 and UInt64, and Int32 is
                    // returned.
                    case EnumTechnicalParameterValueType.Int32:
                        result.Remove(EnumTechnicalParameterValueType.Unspec);
                        if (!bestFitted.Item1)
                        {
                            result.Remove(EnumTechnicalParameterValueType.UInt32);
                            result.Remove(EnumTechnicalParameterValueType.UInt64);
                        }
                        break;
                    case EnumTechnicalParameterValueType.UInt32:
                        result.Remove(EnumTechnicalParameterValueType.Unspec);
                        result.Remove(EnumTechnicalParameterValueType.Int32);
                        break;
                    case EnumTechnicalParameterValueType.Int64:
                        result.Remove(EnumTechnicalParameterValueType.Int32);
                        result.Remove(EnumTechnicalParameterValueType.UInt32);
                        result.Remove(EnumTechnicalParameterValueType.Unspec);
                        if (!bestFitted.Item1)
                        {
                            result.Remove(EnumTechnicalParameterValueType.UInt64);
                        }
                        break;
                    case EnumTechnicalParameterValueType.UInt64:
                        result.Remove(EnumTechnicalParameterValueType.Unspec);
                        result.Remove(EnumTechnicalParameterValueType.Int32);
                        result.Remove(EnumTechnicalParameterValueType.UInt32);
                        result.Remove(EnumTechnicalParameterValueType.Int64);
                        result.Remove(EnumTechnicalParameterValueType.Unspec);
                        break;
                    default:
                        break;
                }

                if (result.Count == 1)
                {
                    break;
                }
            }

            return result.Count > 0 ? result[0] : EnumTechnicalParameterValueType.Unspec;
        }


        /// <summary>
        /// Finds the dependency by position: the count of dependencies before the first one whose
        /// selector matches. With selectors A, B, C and selector B it uses position 1, and a null
        /// selector uses the first. Callers must already have created that dependency and the slot
        /// at index, or the indexer fails. The text is then converted by the list's value type.
        /// </summary>
        private static void InternalSetValue(IParameterList parameterList, int index, string value, Selector selector)
        {
            var selectorPosition = 0;
            if (selector != null)
            {
                selectorPosition += parameterList.GetParameterValueListDependencies.TakeWhile(paraDep => selector != paraDep.Selector).Count();
            }
            var valueObject = parameterList.GetParameterValueListDependencies[selectorPosition].GetValues[index];
            valueObject.OriginalStringValue = value;
            SetSpecificParameterType(valueObject, parameterList.ValueType);
        }

        /// <summary>
        /// Reads the text as hex byte pairs into dataValue and reports success; null or empty text
        /// fails with an empty list. With checkSpaces, each space must stand three characters after
        /// the previous one, the first at position 2, as in "AB CD EF". Spaces are then removed,
        /// and the rest must have even length. On failure dataValue keeps any bytes read before it,
        /// so "ABZZ" leaves one byte, 0xAB.
        /// </summary>
        private static bool FitsDataType(string value, out IList<byte> dataValue, bool checkSpaces = false)
        {
            dataValue = new List<byte>();

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            var result = true;

            if (checkSpaces)
            {
                var lastFoundSpaceAt = -1;
                int nextFoundSpaceAt = 0;
                while (nextFoundSpaceAt > -1)
                {
                    nextFoundSpaceAt = value.IndexOf(' ', lastFoundSpaceAt + 1);
                    if (nextFoundSpaceAt > -1 && nextFoundSpaceAt != lastFoundSpaceAt + 3)
                    {
                        result = false;
                        break;
                    }
                    lastFoundSpaceAt = nextFoundSpaceAt;
                }
            }
            if (!result)
            {
                return false;
            }

            value = value.Replace(" ", "");

            if (value.Length % 2 != 0)
            {
                result = false;
            }
            else
            {
                for (var i = 0; i < value.Length; i += 2)
                {
                    byte b;
                    if (byte.TryParse(value.Substring(i, 2), NumberStyles.AllowHexSpecifier, null, out b))
                    {
                        dataValue.Add(b);
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Tries the narrowest reading first: Int32, then UInt32 in decimal or hex, then the 64-bit
        /// helpers. Item1 is true when the value is non-negative or unsigned. Symbolic values count
        /// as signed 64-bit, and text that fits none of these gives Unspec.
        /// </summary>
        private static Tuple<bool, EnumTechnicalParameterValueType> GetBestFittingTechnicalValueType(ParameterValue value)
        {
            if (value == null)
            {
                return new Tuple<bool, EnumTechnicalParameterValueType>(false, EnumTechnicalParameterValueType.Unspec);
            }
            if (value.SymbolicValueSourceType != EnumSymbolicValueSourceType.None)
            {
                return new Tuple<bool, EnumTechnicalParameterValueType>(false, EnumTechnicalParameterValueType.Int64);
            }
            var valueString = value.OriginalStringValue;

            int int32Value;
            if (StandardValueParsers.Int32.ParseValue(valueString, out int32Value))
            {
                return new Tuple<bool, EnumTechnicalParameterValueType>(int32Value >= 0, EnumTechnicalParameterValueType.Int32);
            }

            uint uint32Value;
            if (StandardValueParsers.UInt32.ParseValue(valueString, out uint32Value) || StandardValueParsers.UInt32_Hex.ParseValue(valueString, out uint32Value))
            {
                return new Tuple<bool, EnumTechnicalParameterValueType>(true, EnumTechnicalParameterValueType.UInt32);
            }

            long integerValue;
            bool isUInt64;
            if (ParameterModelStringUtil.TryParse(valueString, out integerValue, out isUInt64) || ParameterModelStringUtil.IsHexValue(valueString, out integerValue, out isUInt64))
            {
                return isUInt64 ? new Tuple<bool, EnumTechnicalParameterValueType>(true, EnumTechnicalParameterValueType.UInt64) : new Tuple<bool, EnumTechnicalParameterValueType>(integerValue >= 0, EnumTechnicalParameterValueType.Int64);
            }
            return new Tuple<bool, EnumTechnicalParameterValueType>(false, EnumTechnicalParameterValueType.Unspec);
        }
    }
}
