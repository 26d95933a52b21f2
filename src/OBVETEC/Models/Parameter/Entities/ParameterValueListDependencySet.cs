/*
 * Copies every dependency of this set into another set. CopyTo walks the items and lets the
 * runtime binder call DoCopyTo for each one. DoCopyTo appends a fresh item to the target set and
 * has the source item copy its data into it.
 */
using Microsoft.CSharp.RuntimeBinder;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    /// <summary>
    /// represents ParameterValueListDependency-objects from ParameterList entity
    /// </summary>
    public class ParameterValueListDependencySet : ModelObjectSetWithFactory<ParameterValueListDependency>
    {
        #region c'tor

        internal ParameterValueListDependencySet(ModelObject holderModelObject)
            : base(holderModelObject)
        { }

        #endregion

        /// <summary>
        /// copies all ParameterValueListDependency to a ParameterValueListDependencySet
        /// </summary>
        /// <param name="modelObject"></param>
        public void CopyTo(ParameterValueListDependencySet modelObject)
        {
            foreach (ParameterValueListDependency valueListDependency in this)
            {
                try
                {
                    // Both arguments are dynamic, so this call is bound at run time against their
                    // actual types. When those types do not fit DoCopyTo's parameters, a
                    // RuntimeBinderException is thrown, that item is skipped and the loop goes on.
                    DoCopyTo((dynamic)valueListDependency, (dynamic)modelObject);
                }
                catch (RuntimeBinderException)
                {
                }
            }
        }

        private static void DoCopyTo(DataModelObject modelObject,
            ModelObjectSetWithFactory<ParameterValueListDependency> parent)
        {
            ParameterValueListDependency item = parent.CreateAndAdd<ParameterValueListDependency>();
            modelObject.CopyTo(item);
        }
    }
}
