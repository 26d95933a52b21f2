namespace Vector.OBVETEC.Models.Parameter.Entities
{
	/// <summary>
	/// Link types of PRM model entities.
	/// </summary>
	public enum EnumLinkType
	{
		/// <summary>
		/// Unspec is -1 and the rest count up from 0; inserting a member shifts every later value.
		/// </summary>
		Unspec = -1,
		ControlVariable2Namespace,
		DefaultSelector2ControlVariable,
		DefaultSelector2Selector,
		Parameter2Namespace,
		ParameterList2Namespace,
		ParameterStruct2Namespace,
		ParameterListSet2Namespace,
		ParameterValueDepdendency2Selector,
		ParameterValueListDependency2Selector,
		Parameter2ValueTable,
		ParameterList2ValueTable,
		ValueTable2Namespace,
	} // EnumLinkType
} // namespace Vector.OBVETEC.Models.Parameter.Entities
