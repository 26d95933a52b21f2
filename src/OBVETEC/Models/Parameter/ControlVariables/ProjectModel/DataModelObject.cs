/*
 * Base for the control-variable entities, giving each a typed route to its ProjectModel through
 * the master container and to its logical parent; either property is null when its cast fails.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel
{
    using System.Runtime.Serialization;

    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "DataModelObject")]
    public class DataModelObject : ModelObject
    {
        public ProjectModel ProjectModel
        {
            get
            {
                return ((IMasterObject)this).MasterContainer.InternalModel as ProjectModel;
            }
        }

        public DataModelObject Parent
        {
            get
            {
                return this.LogicalParent as DataModelObject;
            }
        }
    }
}
