using Vector.OBVETEC.Models.Parameter.ModelCommon;

namespace Vector.OBVETEC.Models.Parameter.Validation
{
	/// <summary>
	/// To validate parameter and parameterlist instances within a common method: 
	/// validate names etc only once for parameter classes.
	/// </summary>
	public interface IValidationEntity
	{
		/// <summary>
		/// Common view of parameters and parameter lists so names are validated in one place.
		/// </summary>
		string Name { get; }
		INamespace Namespace { get; }
	} // IValidationEntity
} // namespace Vector.OBVETEC.Models.Parameter.Validation
