/*
 * Holds a control variable reference in the TU model: a name, a modifiable flag, a child set of
 * values, and a start value kept both as a linked object and as a GUID string. The string lets the
 * link be restored. Reading TUStartValue while only the string is set searches the TU model with a
 * ReferenceFinder and caches the hit. Setting the object rewrites the string, setting the string
 * drops the object, and deleting the linked value clears both.
 */
using System.Runtime.Serialization;
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Visitors;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
{
  [DataContract(Name = "ControlVariableRef")]
  public class ControlVariableRef : DataModelObject, IModelObjectLinkSource
  {
    [DataMember(Name = "Modifiable")] private bool mModifiable;
    [DataMember(Name = "TUStartValue"), Link] private ControlVariableValue mTUStartValue;
    [DataMember(Name = "ControlVariableValues"), Child] private ControlVariableValueSet mControlVariableValues;

    public string FullyQualifiedName
    {
      get { return mFullyQualifiedName; }
      set
      {
        // An unchanged value returns early, so SetProperty runs only for real changes.
        if (mFullyQualifiedName == value)
          return;

        SetProperty(mFullyQualifiedName, value, val => mFullyQualifiedName = val);
      }
    }

    public bool Modifiable
    {
      get { return mModifiable; }
      set
      {
        if (mModifiable == value)
          return;

        SetProperty(mModifiable, value, val => mModifiable = val);
      }
    }

    public ControlVariableValue TUStartValue
    {
      get
      {
        // If the search finds nothing or finds an object that isn't a value, the field stays null
        // and the next read searches again.
        if (mTUStartValue == null && !string.IsNullOrEmpty(mTUStartValueRef))
        {
          var visitor = new ReferenceFinder(mTUStartValueRef);
          visitor.VisitTUModel(TUModel);
          SetSingleRef(ref mTUStartValue, visitor.Reference as ControlVariableValue,
                       val => mTUStartValue = val);
        }
        return mTUStartValue;
      }
      set
      {
        SetSingleRef(ref mTUStartValue, value,
                     val =>
                     {
                       mTUStartValue= val;
                       mTUStartValueRef = mTUStartValue == null
                           ? string.Empty
                           : mTUStartValue.PersistencyGuid;
                     });
      }
    }

    public string TUStartValueRef
    {
      get
      {
        // The field can be null after deserialization, since data contract deserialization skips
        // field initializers. The string is then rebuilt from the linked value.
        if (mTUStartValueRef == null)
        {
          mTUStartValueRef = mTUStartValue == null
                             ? string.Empty
                             : mTUStartValue.PersistencyGuid;
        }
        return mTUStartValueRef;
      }
      set
      {
        SetProperty(mTUStartValueRef, value,
                    val =>
                    {
                      // The object is cleared first because its setter can set the string to
                      // empty; the next line then stores the new GUID. Reversing the two lines
                      // would lose the new GUID.
                      TUStartValue = null;
                      mTUStartValueRef = val;
                    });
      }
    }

    public ControlVariableValueSet ControlVariableValues
    {
      get { return CreateOrGetObjectSet(ref mControlVariableValues, () => new ControlVariableValueSet(this)); }
    }

    public void LinkedObjectDeleted(ModelObject linkDestination)
    {
      // The GUID string is cleared with the link, so no later read searches for the deleted value.
      if (ReferenceEquals(linkDestination, mTUStartValue))
      {
        mTUStartValue = null;
        mTUStartValueRef = string.Empty;
      }
    }

    [DataMember(Name = "FullyQualifiedName")]
    [DumpIdentifier]
    private string mFullyQualifiedName = string.Empty;

    [DataMember(Name = "TUStartValueRef")]
    private string mTUStartValueRef = string.Empty;
  }
}
