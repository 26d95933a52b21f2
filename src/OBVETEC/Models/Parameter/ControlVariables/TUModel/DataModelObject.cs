using System.Runtime.Serialization;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel
{
  [DataContract(Name = "DataModelObject")]
  public class DataModelObject : ModelObject
  {
    /// <summary>
    /// Reference to the TUModel
    /// Provides an easy way to access the TUModel without knowing the context
    /// </summary>
    public TUModel TUModel
    {
      // Works only when the master container's model is a TUModel; otherwise it returns null.
      get { return ((IMasterObject)this).MasterContainer.InternalModel as TUModel; }
    }

    public DataModelObject Parent
    {
      get { return LogicalParent as DataModelObject; }
    }
  }
}
