namespace Vector.OBVETEC.Models.Parameter.ModelCommon
{
	/// <summary>
	/// Namespace interface used by Parameter (to reference the Namespace) and the nsp plugin.
	/// </summary>
	public interface INamespace
	{
		/// <summary>
		/// Parent is used to build the fully qualified name of nested namespaces.
		/// </summary>
		string Name { get; }
		string FullyQualifiedName { get; }
		INamespace ParentNamespace { get; }
	} // INamespace
} // namespace Vector.OBVETEC.Models.Parameter.ModelCommon
