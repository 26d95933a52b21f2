/*
 * Copies parameter value dependencies into other model objects. The set copies each of its items
 * into a target set by appending a new element there and filling it from the item. A list
 * dependency copies its selector and its values into another list dependency. It keeps its values
 * in a child set that is made on first read, links to one selector and drops that link when the
 * selector is deleted. On copy the selector is looked up again in the target's own section by its
 * text, so the target must already sit under a parameter list.
 */
using System.Linq;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    public class ParameterValueDependencySet : ModelObjectSetWithFactory<ParameterValueDependency>
    {
        internal ParameterValueDependencySet( ModelObject holderModelObject ) : base( holderModelObject )
        {
        }

        public void CopyTo(ParameterValueDependencySet modelObject)
        {
            foreach (var item in this)
            {
                try
                {
                    // Dispatch picks the DoCopyTo overload at run time from each item's actual
                    // type, and an item that no overload accepts is skipped by the catch below.
                    DoCopyTo((dynamic)item, (dynamic)modelObject);
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // this exception is wanted, because the method which will be called is defined using a specific type and and we need the exception, in order to call the correct overload for the current type.
                }
            }
        }

        private static void DoCopyTo(DataModelObject modelObject, ModelObjectSetWithFactory<ParameterValueDependency> parent)
        {
            // Appends a fresh dependency to the target set and lets the source object fill it, so
            // the target grows by one element per copied item.
            ParameterValueDependency derived = parent.CreateAndAdd();
            modelObject.CopyTo(derived);
        }
    }

    public class ParameterValueListDependency : DataModelObject, IModelObjectLinkSource, IParameterValueDependency
    {

        [Child]
        private ParameterValueSet mParameterValueCollection;

        [Link(Type = (int)EnumLinkType.ParameterValueListDependency2Selector)]
        private Selector mSelector;

        public ParameterValueSet Values
        {
            // ReSharper disable once ImplicitlyCapturedClosure - nothing unsafe here.
            get { return this.CreateOrGetObjectSet(ref mParameterValueCollection, () => new ParameterValueSet(this)); }
        }

        public Selector Selector
        {
            get { return mSelector; }
            set { this.SetSingleRef(ref mSelector, value, val => mSelector = val); }
        }

        public ParameterList ParameterList
        {
            get
            {
                return LogicalParent as ParameterList;
            }
        }
        public override void CopyTo(ModelObject modelObject)
        {
            var valueListDependency = modelObject as ParameterValueListDependency;
            if (null == valueListDependency)
            {
                return;
            }
            var selector = Selector;
            if (null != selector)
            {
                // The selector object itself is not shared; the target takes the selector with the
                // same text from its own parent section.
                valueListDependency.Selector = valueListDependency.ParameterList.ParentSection.Selectors.GetSelectorByValueAsString(selector.ValueAsString);
            }
            foreach (var value in Values)
            {
                // For each source value a new value is made for the target and then filled from
                // the source value, in source order.
                var tmpValue = ModelObjectFactory.CreateParameterValue(valueListDependency);
                value.CopyTo(tmpValue);
            }
        }

        public void LinkedObjectDeleted(ModelObject linkDestination)
        {
            if (linkDestination == mSelector)
            {
                // Clears the link so the dependency does not keep pointing at a deleted selector.
                this.SetSingleRef(ref mSelector, null, val => mSelector = val);
            }
        }

        public System.Collections.Generic.IList<ParameterValue> GetValues
        {
            // Returns a new list copied from the set at the time of the call.
            get { return Values.ToList(); }
        }
    }
}
