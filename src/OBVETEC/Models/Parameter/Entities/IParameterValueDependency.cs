/*
 * Pairs one Selector with the list of parameter values that go with it.
 */
using System.Collections.Generic;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
	public interface IParameterValueDependency
	{
		IList<ParameterValue> GetValues { get; }
		Selector Selector { get; }
	} // IParameterValueDependency
} // namespace Vector.OBVETEC.Models.Parameter.Entities
