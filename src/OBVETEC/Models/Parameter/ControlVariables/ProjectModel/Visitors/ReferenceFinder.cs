using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Visitors
{
  /// <summary>
  /// Searches the model for the first control variable value whose persistency GUID equals the
  /// given reference, and stops descent once it is found.
  /// </summary>
  public class ReferenceFinder:ModelVisitor
  {
    private readonly string mRef;

    /// <summary>
    /// Returns the first visited object with the specified reference.
    /// </summary>
    public DataModelObject Reference { get; private set; }

    public ReferenceFinder(string reference)
    {
      mRef = reference;
    }

    /// <summary>
    /// A null value, such as an unset start value, is passed on as null.
    /// </summary>
    protected override void PreVisitControlVariableValue(ControlVariableValue item)
    {
      CheckReference(item, item != null ? item.PersistencyGuid : null);
    }

    private void CheckReference(DataModelObject item, string reference)
    {
      // Keeps only the first match, so later objects with the same reference are ignored.
      if (Reference == null
        && item !=null && reference == mRef)
      {
        Reference = item;
        VisitChildren = false;
      }
    }
  }
}
