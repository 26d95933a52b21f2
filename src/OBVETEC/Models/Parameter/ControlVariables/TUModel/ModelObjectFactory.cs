/*
 * Static helpers that create each TU model object under a given parent by calling CreateAndAdd on
 * the parent's matching set and returning the result; a null parent throws NullReferenceException.
 * ModelReader builds refs, parameters and file dependencies through these, and values through the
 * set directly.
 */
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel
{
    /// <summary>
    /// Un-managed factory for TeleVariants TU model objects. The interface is the same as for managed factories.
    /// </summary>
    public static class ModelObjectFactory
    {
        public static ControlVariableRef CreateControlVariableRef(TUControlVariableValues parent)
        {
            return parent.ControlVariableRefs.CreateAndAdd();
        }

        public static ControlVariableValue CreateControlVariableValue(ControlVariableRef parent)
        {
            return parent.ControlVariableValues.CreateAndAdd();
        }

        /// <summary>
        /// The callback is passed unchanged to the set's CreateAndAdd overload.
        /// </summary>
        public static ControlVariableValue CreateControlVariableValue(ControlVariableRef parent, InitObject<ControlVariableValue> initFunction)
        {
            return parent.ControlVariableValues.CreateAndAdd(initFunction);
        }

        public static ParameterFileDependency CreateParameterFileDependency(ControlVariableValue parent)
        {
            return parent.ParameterFileDependencies.CreateAndAdd();
        }

        public static ParameterRef CreateParameterRef(TUControlVariableValues parent)
        {
            return parent.ModifiableParameters.CreateAndAdd();
        }
    }
}
