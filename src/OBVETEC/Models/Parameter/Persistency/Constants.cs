/*
 * Holds the fixed words of the parameter file format: the record-type names, the value-type names,
 * the selector types, and the tokens of control-variable and enum references.
 */
namespace Vector.OBVETEC.Models.Parameter.Persistency
{
	/// <summary>
	/// The words of the parameter file format, as the ModelWriter writes them.
	/// </summary>
	internal static class Constants
	{
		#region Record types

		/// <summary>
		/// Each record type combines scalar or struct, single value or list, and single or multi
		/// record, which gives eight names; the written text leaves out the "Para" of the constant
		/// names.
		/// </summary>
		public const string ScalarParaSingleRecord = "ScalarSingleRecord";
		public const string ScalarParaMultiRecord = "ScalarMultiRecord";
		public const string ScalarListParaSingleRecord = "ScalarListSingleRecord";
		public const string ScalarListParaMultiRecord = "ScalarListMultiRecord";
		public const string StructParaSingleRecord = "StructSingleRecord";
		public const string StructParaMultiRecord = "StructMultiRecord";
		public const string StructListParaSingleRecord = "StructListSingleRecord";
		public const string StructListParaMultiRecord = "StructListMultiRecord";

		#endregion

		#region Value types

		/// <summary>
		/// The Envvar and Sysvar names put the kind of variable before the value form, for example
		/// "SysvarIntArray".
		/// </summary>
		public const string IntegerReadableString = "Integer";
		public const string FloatReadableString = "Float";
		public const string StringReadableString = "String";
		public const string DataReadableString = "Data";
		public const string SignalReadableString = "Signal";
		public const string EnvvarIntReadableString = "EnvvarInt";
		public const string EnvvarFloatReadableString = "EnvvarFloat";
		public const string EnvvarStringReadableString = "EnvvarString";
		public const string EnvvarDataReadableString = "EnvvarData";
		public const string SysvarIntReadableString = "SysvarInt";
		public const string SysvarLongLongReadableString = "SysvarLongLong";
		public const string SysvarFloatReadableString = "SysvarFloat";
		public const string SysvarStringReadableString = "SysvarString";
		public const string SysvarDataReadableString = "SysvarData";
		public const string SysvarIntArrayReadableString = "SysvarIntArray";
		public const string SysvarFloatArrayReadableString = "SysvarFloatArray";
		public const string NetworkReadableString = "Network";
		public const string NodeReadableString = "Node";
		public const string MessageReadableString = "Message";
		public const string FrFrameReadableString = "FrFrame";
		public const string PDUReadableString = "PDU";
		public const string FrPDUReadableString = "FrPDU";

		#endregion

		#region Selectors and namespaces

		/// <summary>
		/// These have the same text as IntegerReadableString and StringReadableString, but are
		/// separate constants for the selector types.
		/// </summary>
		public const string StringSelectorType = "String";
		public const string IntegerSelectorType = "Integer";

		/// <summary>
		/// A selector type that references a control variable: "[A::B::name]", optionally after CtrlVarStr.
		/// </summary>
		public const string CtrlVarStr = "ControlVariable";
		/// <summary>
		/// With these brackets a reference reads "[A::B::name]"; stripping both leaves
		/// "A::B::name".
		/// </summary>
		public const string CtrlVarRefPrefix = "[";
		public const string CtrlVarRefSuffix = "]";

		/// <summary>
		/// Optional prefix of a default selector value.
		/// </summary>
		public const string EnumSelectorRefPrefix = "Enum:";

		/// <summary>
		/// An array, so it can be passed as the separator list of string.Split; splitting
		/// "A::B::name" on it gives "A", "B" and "name".
		/// </summary>
		public static readonly string[] NamespaceDelimiters = { "::" };

		#endregion
	}
}
