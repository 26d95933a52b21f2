using System.Linq;

namespace Vector.Reusable.ModelFramework
{
	/// <summary>
	/// Some model objects require two initialization phases: one for basic structural implementation -- call at ObjectCreated time:
	/// This optional interface must be implemented; ObjectInitFinished is called after the Model::Create method was called.
	/// Good for implementing listeners to (other) containers which must exist perhaps after Create() (for example, incrementable 
	/// name top out at a number value from the namespace; the base counter just gets instantiated in ObjectCreated.
	/// </summary>
	public interface IComplexObjectInitialization
	{
		/// <summary>
		/// Called after the model Create method, when other containers exist and listeners can be
		/// attached.
		/// </summary>
		void ObjectInitFinished();
	} // IComplexObjectInitialization
} // namespace Vector.Reusable.ModelFramework
