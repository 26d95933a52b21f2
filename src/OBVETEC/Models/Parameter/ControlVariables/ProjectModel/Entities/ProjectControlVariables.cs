/*
 * Root of a project's control-variable data: it owns the set of control variables and the set of
 * modifiable parameter references, both marked Child. Each set comes from CreateOrGetObjectSet,
 * whose factory builds it with this object as holder.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "ProjectControlVariables")]
    public class ProjectControlVariables : DataModelObject
    {
        [DataMember(Name = "ControlVariables"), Child]
        private ControlVariableSet mControlVariables;
        [DataMember(Name = "ModifiableParameters"), Child]
        private ParameterRefSet mModifiableParameters;

        public ControlVariableSet ControlVariables
        {
            get
            {
                return CreateOrGetObjectSet(
                    ref mControlVariables,
                    () => new ControlVariableSet(this));
            }
        }

        public ParameterRefSet ModifiableParameters
        {
            get
            {
                return CreateOrGetObjectSet(
                    ref mModifiableParameters,
                    () => new ParameterRefSet(this));
            }
        }
    }
}
