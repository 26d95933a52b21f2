namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// The anonymous model has some special event points in its lifetime, which the user class can OPTIONALLY respond to by
	/// overriding the Model::ModelLoaded() function.
	/// </summary>
	public interface IModelEvents
	{
		/// <summary>
		/// Optional lifetime hooks of a model that a user class can respond to.
		/// </summary>
		void ModelBecomingInvalid();
		void ModelDisposed();
		void ModelLoaded();
		void ModelCleared();
	}; // IModelEvents
} // namespace Vector.Reusable.ModelFramework
