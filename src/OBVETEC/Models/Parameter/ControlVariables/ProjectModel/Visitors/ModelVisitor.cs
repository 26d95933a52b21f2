/*
 * Walks a project model depth-first, from the model through its control variables down to their
 * values, restriction values and value table entries. Before and after each node it calls a Pre
 * and a Post hook, both empty by default, so a subclass overrides only the hooks it needs. The
 * hooks are called even when the node is null. VisitChildren is read at every node, so a hook that
 * clears it stops descent for the rest of the walk. Sibling loops already running still call each
 * Visit method, so their Pre and Post hooks still run. ResolveReferences additionally visits each
 * variable's start value.
 */
using System.Collections.Generic;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Visitors
{
  public class ModelVisitor
  {
    /// <summary>
    /// Holds the values currently on the call chain. A value is skipped only while it is already
    /// being visited, so a value reached twice in sequence, for example as start value and as
    /// predefined value, is visited both times.
    /// </summary>
    private readonly HashSet<ControlVariableValue> mControlVarStack = new HashSet<ControlVariableValue>();

    /// <summary>
    /// By default the walk descends into children but does not follow start value references.
    /// </summary>
    public ModelVisitor()
    {
      VisitChildren = true;
      ResolveReferences = false;
    }

    public bool VisitChildren { get; set; }
    public bool ResolveReferences { get; set; }

    #region ProjectModel

    protected virtual void PreVisitProjectModel(ProjectModel item)
    {
    }

    public void VisitProjectModel(ProjectModel item)
    {
      PreVisitProjectModel(item);
      if (VisitChildren && item != null)
      {
        VisitProjectControlVariables(item.ProjectControlVariables);
      }
      PostVisitProjectModel(item);
    }

    protected virtual void PostVisitProjectModel(ProjectModel item)
    {
    }

    #endregion ProjectModel

    #region ProjectControlVariables

    protected virtual void PreVisitProjectControlVariables(ProjectControlVariables item)
    {
    }

    public void VisitProjectControlVariables(ProjectControlVariables item)
    {
      PreVisitProjectControlVariables(item);
      if (VisitChildren && item != null)
      {
        foreach (var e in item.ControlVariables)
        {
          VisitControlVariable(e);
        }
      }
      PostVisitProjectControlVariables(item);
    }

    protected virtual void PostVisitProjectControlVariables(ProjectControlVariables item)
    {
    }

    #endregion ProjectControlVariables

    #region ControlVariable

    protected virtual void PreVisitControlVariable(ControlVariable item)
    {
    }

    public void VisitControlVariable(ControlVariable item)
    {
      PreVisitControlVariable(item);

      // The start value is visited first and doesn't depend on VisitChildren.
      if (ResolveReferences && item != null)
      {
        VisitControlVariableValue(item.TUStartValue);
      }

      // Children are visited in this order: predefined values, Min, Max, each possible value, then
      // the value table. Min, Max and the table are passed even when null, so their hooks can
      // receive null.
      if (VisitChildren && item != null)
      {
        foreach (var e in item.PreDefinedValues)
        {
          VisitControlVariableValue(e);
        }
        VisitSingleValue(item.Min);
        VisitSingleValue(item.Max);
        foreach (var e in item.PossibleValues)
        {
          VisitSingleValue(e);
        }
        VisitValueTable(item.ValueTable);
      }
      PostVisitControlVariable(item);
    }

    protected virtual void PostVisitControlVariable(ControlVariable item)
    {
    }

    #endregion ControlVariable

    #region ControlVariableValue

    protected virtual void PreVisitControlVariableValue(ControlVariableValue item)
    {
    }

    public void VisitControlVariableValue(ControlVariableValue item)
    {
      if (mControlVarStack.Contains(item))
        return;

      mControlVarStack.Add(item);

      PreVisitControlVariableValue(item);
      if (VisitChildren && item != null)
      {
        foreach (var e in item.ParameterFileDependencies)
        {
          VisitParameterFileDependency(e);
        }
      }
      PostVisitControlVariableValue(item);

      // Removed after the Post hook, so a later visit of this value that isn't nested inside this
      // one runs again.
      mControlVarStack.Remove(item);
    }

    protected virtual void PostVisitControlVariableValue(ControlVariableValue item)
    {
    }

    #endregion ControlVariableValue

    #region ParameterFileDependency

    protected virtual void PreVisitParameterFileDependency(ParameterFileDependency item)
    {
    }

    /// <summary>
    /// Leaf node: only the two hooks run.
    /// </summary>
    public void VisitParameterFileDependency(ParameterFileDependency item)
    {
      PreVisitParameterFileDependency(item);
      PostVisitParameterFileDependency(item);
    }

    protected virtual void PostVisitParameterFileDependency(ParameterFileDependency item)
    {
    }

    #endregion ParameterFileDependency

    #region SingleValue

    protected virtual void PreVisitSingleValue(SingleValue item)
    {
    }

    public void VisitSingleValue(SingleValue item)
    {
      PreVisitSingleValue(item);
      PostVisitSingleValue(item);
    }

    protected virtual void PostVisitSingleValue(SingleValue item)
    {
    }

    #endregion SingleValue

    #region ValueTable

    protected virtual void PreVisitValueTable(ValueTable item)
    {
    }

    public void VisitValueTable(ValueTable item)
    {
      PreVisitValueTable(item);

      if (VisitChildren && item != null)
      {
        foreach (var e in item.Entries)
        {
          VisitValueTableEntry(e);
        }
      }
      PostVisitValueTable(item);
    }

    protected virtual void PostVisitValueTable(ValueTable item)
    {
    }

    #endregion ValueTable

    #region ValueTableEntry

    protected virtual void PreVisitValueTableEntry(ValueTableEntry item)
    {
    }

    public void VisitValueTableEntry(ValueTableEntry item)
    {
      PreVisitValueTableEntry(item);
      PostVisitValueTableEntry(item);
    }

    protected virtual void PostVisitValueTableEntry(ValueTableEntry item)
    {
    }

    #endregion ValueTableEntry
  }
}
