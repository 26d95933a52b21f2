/*
 * Holds one parameter value and an optional link to a selector for a single parameter, and copies
 * itself into another such dependency. The value is a child made by CreateParameterValue. The
 * child and the selector are each cleared through framework callbacks when that object is deleted.
 * GetValues wraps the single value in a one-element list, so code written for list dependencies
 * can read it at index 0.
 */
using System.Collections.Generic;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    public class ParameterValueDependency : DataModelObject, IMasterObjectContainer, IModelObjectLinkSource, IParameterValueDependency
    {

        [Child]
        private ParameterValue mParameterValue;

        [Link(Type = (int)EnumLinkType.ParameterValueDepdendency2Selector)]
        private Selector mSelector;

        public ParameterValue Value
        {
            get { return mParameterValue; }
        }

        public ParameterValue CreateParameterValue()
        {
            // Replaces any existing value with a new empty one and returns it.
            this.SetSingleRef(ref mParameterValue, new ParameterValue(), val => mParameterValue = val);
            return mParameterValue;
        }

        public Selector Selector
        {
            get { return mSelector; }
            set { this.SetSingleRef(ref mSelector, value, val => mSelector = val); }
        }


        public Parameter Parameter
        {
            get
            {
                return LogicalParent as Parameter;
            }
        }

        public override void CopyTo(ModelObject modelObject)
        {
            var parameterValueDependency = modelObject as ParameterValueDependency;
            if (null == parameterValueDependency)
            {
                return;
            }
            var selector = Selector;
            if (null != selector)
            {
                // The target picks the selector with the same text from its own section, so it
                // must already have a parameter as its parent.
                parameterValueDependency.Selector = parameterValueDependency.Parameter.ParentSection.Selectors.GetSelectorByValueAsString(selector.ValueAsString);
            }
            // A dependency without a value copies without one.
            if (Value != null)
            {
                var paramValue = ModelObjectFactory.CreateParameterValue(parameterValueDependency);
                Value.CopyTo(paramValue);
            }
        }

        public void MustDeleteMasterObject(ModelObject modelObject)
        {
            if (modelObject == mParameterValue)
            {
                // Clears the child field once the value object is deleted, leaving Value null.
                this.SetSingleRef(ref mParameterValue, null, val => mParameterValue = val);
            }
        }

        public void LinkedObjectDeleted(ModelObject linkDestination)
        {
            if (linkDestination == mSelector)
            {
                this.SetSingleRef(ref mSelector, null, val => mSelector = val);
            }
        }

        public IList<ParameterValue> GetValues
        {
            get
            {
                // The list holds null when no value has been created yet.
                return new List<ParameterValue> { mParameterValue };
            }
        }
    }
}
