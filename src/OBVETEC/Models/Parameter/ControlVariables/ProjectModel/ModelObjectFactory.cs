/*
 * Static helpers that create child model objects by calling CreateAndAdd on the matching
 * collection of a given parent, so an object is created and added in one call; overloads take the
 * caller's initializer, build one from arguments, or pass none.
 */
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel
{
    public static class ModelObjectFactory
    {
        /// <summary>
        /// Creates a ControlVariable in the parent's ControlVariables and sets only its Name
        /// through the initializer.
        /// </summary>
        public static ControlVariable CreateVariantProperty(ProjectControlVariables parent, string name)
        {
            return parent.ControlVariables.CreateAndAdd(cp =>
                                       {
                                           cp.Name = name;
                                       });
        }

        public static ControlVariableValue CreatePreDefinedValue(ControlVariable parent)
        {
            return parent.PreDefinedValues.CreateAndAdd();
        }

        /// <summary>
        /// Passes the caller's initializer straight to CreateAndAdd; the overload above creates the
        /// value without one.
        /// </summary>
        public static ControlVariableValue CreatePreDefinedValue(ControlVariable parent, InitObject<ControlVariableValue> initFunction)
        {
            return parent.PreDefinedValues.CreateAndAdd(initFunction);
        }

        public static SingleValue CreatePossibleValue(ControlVariable parent, InitObject<SingleValue> initFunction)
        {
            return parent.PossibleValues.CreateAndAdd(initFunction);
        }

        public static ParameterFileDependency CreateParameterFileDependency(ControlVariableValue parent)
        {
            return parent.ParameterFileDependencies.CreateAndAdd();
        }

        /// <summary>
        /// Builds the initializer from the arguments so the new ParameterRef gets both the
        /// modifiable flag and the fully qualified name; the overload below sets neither.
        /// </summary>
        public static ParameterRef CreateParameterRef(ProjectControlVariables parent, string fullyQualifiedName, bool modifiable)
        {
            return parent.ModifiableParameters.CreateAndAdd(parameterRef =>
                                                 {
                                                     parameterRef.Modifiable = modifiable;
                                                     parameterRef.FullyQualifiedName = fullyQualifiedName;
                                                 });
        }

        public static ParameterRef CreateParameterRef(ProjectControlVariables parent)
        {
            return parent.ModifiableParameters.CreateAndAdd();
        }

        /// <summary>
        /// Adds the entry to the parent table's Entries; any Value, Text or IsHexValue settings
        /// come only from the initializer.
        /// </summary>
        public static ValueTableEntry CreateValueTableEntry(ValueTable parent, InitObject<ValueTableEntry> initFunction)
        {
            return parent.Entries.CreateAndAdd(initFunction);
        }
    }
}
