namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// The internal representation to user-readable format can exist as a string builder or to files (or both!). The interface implemented
	/// by the ModelDump classes.
	/// </summary>
	public interface IModelDumpSink
	{
		/// <summary>
		/// Receives the dump line by line; a sink may write to a string builder, a file or both.
		/// </summary>
		void DumpLine(string line);
	}; // IModelDumpSink
} // namespace Vector.Reusable.ModelFramework
