/*
 * Base for parameter-model objects: reaches the owning ParameterModel through the master container
 * and a typed parent through the logical parent, each null when the type differs.
 */
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter
{
    public abstract class DataModelObject : ModelObject
    {
        public ParameterModel ParameterModel
        {
            get { return this.MasterContainer.InternalModel as ParameterModel; }
        }

        public DataModelObject Parent
        {
            get { return LogicalParent as DataModelObject; }
        }

        public abstract void CopyTo(ModelObject modelObject);
    }
}
