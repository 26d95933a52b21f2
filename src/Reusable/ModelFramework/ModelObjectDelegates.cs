namespace Vector.Reusable.ModelFramework
{
	// define a delegate type allowing only to call for methods
	// taking an argument out of a certain hierarchy (e.g. ModelObject), but allowing not to cast
	// in the branch
	public delegate void InitObject<in T_ModelObject>(T_ModelObject modelObject);

	/// <summary>
	/// Returns the string key used to index the given object.
	/// </summary>
	public delegate string ReplyStringForStringIndex<in T_ModelObject>(T_ModelObject modelObject);

} // namespace Vector.Reusable.ModelFramework
