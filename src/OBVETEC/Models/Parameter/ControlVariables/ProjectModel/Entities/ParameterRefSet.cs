/*
 * Collection of ParameterRef objects, which ProjectControlVariables creates with itself as holder
 * for its modifiable parameters.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities
{
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;

    [DataContract(Name="ParameterRefSet")]
    public class ParameterRefSet : ModelObjectSetWithFactory<ParameterRef>
    {
        internal ParameterRefSet(ModelObject holderModelObject) : base(holderModelObject)
        {
        }
    }
}
