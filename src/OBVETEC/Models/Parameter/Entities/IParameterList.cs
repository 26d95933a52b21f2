/*
 * Describes a list-valued parameter: it redeclares IValidationEntity's Name and Namespace with
 * setters, and adds value type, info text, a qualified name, selector-based value dependencies and
 * the owning ParameterDB.
 */
using System.Collections.Generic;
using Vector.OBVETEC.Models.Parameter.ModelCommon;
using Vector.OBVETEC.Models.Parameter.Validation;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
	/// <summary>
	/// Vector-list-like parameter. See also IParameter.
	/// </summary>
	public interface IParameterList : IValidationEntity
	{
		new string Name { get; set; }
		new INamespace Namespace { get; set; }
		EnumParameterValueType ValueType { get; set; }
		bool ValueAutoType { get; set; }
		string InfoString { get; set; }

		string FullyQualifiedName { get; }

		IList<IParameterValueDependency> GetParameterValueListDependencies { get; }

		ParameterDB ParameterDB { get; }
	}
} // namespace Vector.OBVETEC.Models.Parameter.Entities
