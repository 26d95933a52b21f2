/*
 * Checks a project model's control variables and records each problem in a result collector,
 * tagged with the variable's fully qualified name and the area being checked. ValidateModel
 * validates each variable in turn. For each variable the name is checked first, then the start
 * value, value table, restrictions and dependency values, so one variable can yield several
 * errors. The value checks share ValidateValue and the CompareValue overloads. The result is true
 * only when the collector holds no results once the walk ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Validation
{
  public static class ProjectModelValidator
  {
    /// <summary>
    /// One error code is used for every problem; the message text and the position tell them apart.
    /// </summary>
    private const uint ModelInvalidCode = 1;

    /// <summary>
    /// Each read creates a new, empty collector, so a caller must keep the returned instance and
    /// pass that same one to ValidateModel.
    /// </summary>
    public static IModelValidationResultCollector ModelValidationResultCollector
    {
      get { return new ModelValidationResultCollector(); }
    }

    /// <summary>
    /// Returns false without recording anything when the model or its variable container is null.
    /// Otherwise it counts every result in the collector, including any that were there before this
    /// call.
    /// </summary>
    public static bool ValidateModel(IModelValidationResultCollector resultCollector, ProjectModel model)
    {
      if (model == null)
        return false;

      if (model.ProjectControlVariables == null)
        return false;

      ValidateVariantProperties(resultCollector, model.ProjectControlVariables.ControlVariables);
      return resultCollector.Results.Count == 0;
    }

    private static void ValidateVariantProperties(IModelValidationResultCollector resultCollector,
                                                  IEnumerable<ControlVariable> collection)
    {
      foreach (var control in collection)
      {
        ValidateVariantProperty(resultCollector, control);
      }
    }

    /// <summary>
    /// The name checks are chained, so at most one name error is reported, while the later checks
    /// always run. The same ModelPosition instance goes to each later step, and each step
    /// overwrites its Type before reporting.
    /// </summary>
    private static void ValidateVariantProperty(IModelValidationResultCollector resultCollector, ControlVariable item)
    {
      if (item == null)
        return;

      var modelPosition = new ModelPosition {Name = item.FullyQualifiedName, Type = EnumPositionType.Name};

      // Siblings come from the item's own ProjectModel, so the item must belong to a model with a
      // variable container.
      var controlVariableSet = item.ProjectModel.ProjectControlVariables.ControlVariables;

      // determine the used names except for the current item to check for uniqueness
      IEnumerable<string> usedNames =
        controlVariableSet.Where(e => !ReferenceEquals(e, item)).Select(e => e.Name);

      if (string.IsNullOrEmpty(item.Name))
      {
        resultCollector.SetError(ModelInvalidCode, Resources.ErrorNameExpected,
                                 modelPosition);
      }
      else if (!IsIdentifier(item.Name))
      {
        resultCollector.SetError(ModelInvalidCode,
                                 string.Format(Resources.ErrorValueIsNotIdentifier, item.Name),
                                 modelPosition);
      }
      else if (usedNames.Contains(item.Name, StringComparer.Ordinal))
      {
        // Exclusion is by reference, so when two variables are both named Speed, each of them
        // reports the duplicate. The comparison is ordinal, so Speed and speed don't clash.
        resultCollector.SetError(ModelInvalidCode,
                                 string.Format(Resources.ErrorNameNotUnique, item.Name),
                                 modelPosition);
      }

      ValidateStartValue(resultCollector, item, modelPosition);
      ValidateValueTable(resultCollector, item, modelPosition);
      ValidateRestriction(resultCollector, item, modelPosition);
      ValidateDependencies(resultCollector, item, modelPosition);
    }

    /// <summary>
    /// A missing start value is allowed; a present one must meet the same min, max and
    /// possible-value rules as any other value.
    /// </summary>
    private static void ValidateStartValue(IModelValidationResultCollector resultCollector, ControlVariable item,
                                           ModelPosition pos)
    {
      if (item == null)
        return;

      if (item.TUStartValue == null)
        return;

      pos.Type = EnumPositionType.TUStartValue;
      ValidateValue(resultCollector, item.TUStartValue, item, pos);
    }

    private static void ValidateValueTable(IModelValidationResultCollector resultCollector, ControlVariable item, ModelPosition pos)
    {
      if (item == null)
        return;

      if (item.ValueTable == null)
        return;

      pos.Type = EnumPositionType.ValueTable;
      // For any type other than integer, a single error is reported and no entry is inspected.
      if (item.ValueType != EnumControlVariableValueType.Integer)
      {
        resultCollector.SetError(ModelInvalidCode, Resources.ErrorValueTablesCanOnlyBeUsedWithInteger,
                                 pos);
        return;
      }

      var values = new HashSet<int>();
      var names = new HashSet<string>();

      // Texts and values are each checked against earlier entries: the first occurrence is kept
      // and every later repeat is flagged.
      foreach (ValueTableEntry vtEntry in item.ValueTable.Entries)
      {
        // The duplicate test comes first, but empty or null texts are never added to the set, so
        // each empty entry gets its own missing-description error.
        if (names.Contains(vtEntry.Text))
        {
          resultCollector.SetError(ModelInvalidCode,
                                   string.Format(Resources.ErrorDescriptionAlreadyUsed, vtEntry.Text), pos);
        }
        else if (string.IsNullOrEmpty(vtEntry.Text))
        {
          resultCollector.SetError(ModelInvalidCode, Resources.ErrorDescriptionExpected, pos);
        }
        else
        {
          names.Add(vtEntry.Text);
          // A text equal to the variable's name is still recorded, so a later repeat of it is also
          // reported as a duplicate.
          if (vtEntry.Text == item.Name)
          {
            resultCollector.SetError(ModelInvalidCode, Resources.ErrorDescriptionNamedAsControlVar, pos);
          }
        }

        // Range checks run only for the first occurrence of a value. Example: values 3, 3 with Min
        // 5 give one below-min error and one already-used error.
        if (values.Contains(vtEntry.Value))
        {
          resultCollector.SetError(ModelInvalidCode,
                                   string.Format(Resources.ErrorValueAlreadyUsed, vtEntry.Value), pos);
        }
        else
        {
          values.Add(vtEntry.Value);

          if (item.Min != null && vtEntry.Value < item.Min.IntegerValue)
            resultCollector.SetError(ModelInvalidCode,
                                     string.Format(Resources.ErrorValueIsLessThanMinValue, vtEntry.Value), pos);
          if (item.Max != null && vtEntry.Value > item.Max.IntegerValue)
            resultCollector.SetError(ModelInvalidCode,
                                     string.Format(Resources.ErrorValueIsGreaterThanMaxValue, vtEntry.Value), pos);
          // An empty possible-values list means no list restriction.
          if (item.PossibleValues.Count> 0 && item.PossibleValues.All(e => e.IntegerValue != vtEntry.Value))
            resultCollector.SetError(ModelInvalidCode,
                                     string.Format(Resources.ErrorValueOutOfRange, vtEntry.Value), pos);
        }
      }
    }

    private static void ValidateRestriction(IModelValidationResultCollector resultCollector, ControlVariable item, ModelPosition pos)
    {
      if (item == null)
        return;

      pos.Type = EnumPositionType.RestrictionRange;

      // For non-numeric types, any Min, Max or possible value yields a single error, and the
      // remaining checks are skipped.
      if (item.ValueType != EnumControlVariableValueType.Integer &&
          item.ValueType != EnumControlVariableValueType.Double)
      {
        if (item.Min != null || item.Max != null || item.PossibleValues.Count > 0)
          resultCollector.SetError(ModelInvalidCode, Resources.ErrorRestrictionOnlyPossibleForIntFloat, pos);
        return;
      }

      // Min and Max must be given together, and Min must be strictly less, so Min 5 with Max 5 is
      // reported.
      if (item.Min != null)
      {
        if(item.Max == null)
          resultCollector.SetError(ModelInvalidCode, Resources.ErrorMaxNotSpecified, pos);
        else
        {
          if (CompareValue(item.Min, item.Max, item.ValueType) >= 0)
            resultCollector.SetError(ModelInvalidCode, Resources.ErrorMinMustBeLessThanMaxValue, pos);
        }
      }
      else if (item.Max != null)
        resultCollector.SetError(ModelInvalidCode, Resources.ErrorMinNotSpecified, pos);

      if (item.PossibleValues.Count == 0)
        return;

      // Compares the distinct count with the list length. For the list 1, 2, 2 that is 2 against
      // 3, which gives one error however many repeats there are.
      int distinctValues = 0;
      pos.Type = EnumPositionType.RestrictionListOfValidValues;
      switch (item.ValueType)
      {
        case EnumControlVariableValueType.Integer:
          distinctValues = item.PossibleValues.Select(e => e.IntegerValue).Distinct().Count(); break;
        case EnumControlVariableValueType.Double:
          distinctValues = item.PossibleValues.Select(e => e.DoubleValue).Distinct().Count(); break;
        case EnumControlVariableValueType.String:
          distinctValues = item.PossibleValues.Select(e => e.StringValue).Distinct(StringComparer.Ordinal).Count(); break;
      }
      if (distinctValues != item.PossibleValues.Count)
      {
        resultCollector.SetError(ModelInvalidCode, Resources.ErrorValuesMustBeUnique, pos);
      }
    }

    private static void ValidateDependencies(IModelValidationResultCollector resultCollector, ControlVariable item, ModelPosition pos)
    {
      if (item == null)
        return;

      if (item.PreDefinedValues.Count == 0)
        return;

      pos.Type = EnumPositionType.Dependencies;
      foreach (ControlVariableValue value in item.PreDefinedValues)
      {
        // Values with no dependencies or implications are skipped, including their range check.
        if (value.DependentOnValues.Count == 0 && value.ImplyingValues.Count == 0)
          continue;

        ValidateValue(resultCollector, value, item, pos);
        // A fresh set for each value keeps one value's search from cutting short another's.
        if(ContainsCircularDependency(item, value, new HashSet<ControlVariable>()))
          resultCollector.SetError(ModelInvalidCode, Resources.ErrorCircularDependency, pos);
      }
    }

    /// <summary>
    /// The below-min, above-max and not-in-list checks are independent, so one value can produce
    /// several errors.
    /// </summary>
    private static void ValidateValue(IModelValidationResultCollector resultCollector, ControlVariableValue value, ControlVariable item, ModelPosition pos)
    {
      if (item.Min != null && CompareValue(value, item.Min, item.ValueType) < 0)
        resultCollector.SetError(ModelInvalidCode,
                                 string.Format(Resources.ErrorValueIsLessThanMinValue, GetValueAsString(value, item.ValueType)), pos);
      if (item.Max != null && CompareValue(value, item.Max, item.ValueType) > 0)
        resultCollector.SetError(ModelInvalidCode,
                                 string.Format(Resources.ErrorValueIsGreaterThanMaxValue, GetValueAsString(value, item.ValueType)), pos);
      if (item.PossibleValues.Count == 0)
        return;

      if (item.PossibleValues.All(e => CompareValue(value, e, item.ValueType) != 0))
        resultCollector.SetError(ModelInvalidCode,
                                 string.Format(Resources.ErrorValueOutOfRange, GetValueAsString(value, item.ValueType)), pos);
    }

    /// <summary>
    /// Compares the field that matches the type. A null sorts after any non-null value, and an
    /// unknown type counts as equal.
    /// </summary>
    private static int CompareValue(SingleValue s1, SingleValue s2, EnumControlVariableValueType type)
    {
      if (ReferenceEquals(s1, s2)) return 0;
      if (s1 == null) return 1;
      if (s2 == null) return -1;
      switch (type)
      {
        case EnumControlVariableValueType.Integer: return s1.IntegerValue.CompareTo(s2.IntegerValue);
        case EnumControlVariableValueType.Double: return s1.DoubleValue.CompareTo(s2.DoubleValue);
        case EnumControlVariableValueType.String: return string.Compare(s1.StringValue, s2.StringValue, StringComparison.Ordinal);
        default: return 0;
      }
    }

    /// <summary>
    /// Same ordering for a concrete value against a restriction value; two nulls compare equal.
    /// </summary>
    private static int CompareValue(ControlVariableValue s1, SingleValue s2, EnumControlVariableValueType type)
    {
      if (s1 == null && s2 == null) return 0;
      if (s1 == null) return 1;
      if (s2 == null) return -1;
      switch (type)
      {
        case EnumControlVariableValueType.Integer: return s1.IntegerValue.CompareTo(s2.IntegerValue);
        case EnumControlVariableValueType.Double: return s1.DoubleValue.CompareTo(s2.DoubleValue);
        case EnumControlVariableValueType.String: return string.Compare(s1.StringValue, s2.StringValue, StringComparison.Ordinal);
        default: return 0;
      }
    }

    /// <summary>
    /// The first character must be an ASCII letter or an underscore, and the rest may also be
    /// digits. For example, _a1 passes while 2Speed and a-b fail. char.IsDigit also accepts
    /// non-ASCII decimal digits after the first character.
    /// </summary>
    private static bool IsIdentifier(string name)
    {
      if (string.IsNullOrEmpty(name))
        return false;

      bool result = true;
      for (int i = 0; i < name.Length; i++)
      {
        char c = name[i];
        if (i == 0)
          result &= IsNondigit(c);
        else result &= IsNondigit(c) || char.IsDigit(c);

        if (!result)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Only ASCII letters and the underscore count; accented and other non-ASCII letters are
    /// rejected.
    /// </summary>
    private static bool IsNondigit(char c)
    {
      return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z' || c == '_');
    }
    
    /// <summary>
    /// Follows dependent-on values through the predefined values of each referenced variable, and
    /// reports a cycle when the path comes back to refItem. Each variable is followed once, so a
    /// cycle that doesn't pass through refItem ends the search there.
    /// </summary>
    private static bool ContainsCircularDependency(ControlVariable refItem, ControlVariableValue value, HashSet<ControlVariable> followedVariables)
    {
      foreach (var depValue in value.DependentOnValues)
      {
        if (depValue.ControlVariable == null)
          continue;

        if (ReferenceEquals(depValue.ControlVariable, refItem))
          return true;

        if (!followedVariables.Add(depValue.ControlVariable))
          continue;

        foreach (var subValue in depValue.ControlVariable.PreDefinedValues)
        {
          if (ContainsCircularDependency(refItem, subValue, followedVariables))
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Uses the invariant culture so messages don't depend on the locale. Doubles use the
    /// round-trip format, so two different doubles never print alike.
    /// </summary>
    private static string GetValueAsString(ControlVariableValue value, EnumControlVariableValueType type)
    {
      if (value == null)
        return string.Empty;

      switch (type)
      {
        case EnumControlVariableValueType.Integer:
          return value.IntegerValue.ToString(CultureInfo.InvariantCulture);
        case EnumControlVariableValueType.Double:
          return value.DoubleValue.ToString("R", CultureInfo.InvariantCulture);
        case EnumControlVariableValueType.String:
          return value.StringValue;
        default:
          return string.Empty;
      }
    }
  }
}
