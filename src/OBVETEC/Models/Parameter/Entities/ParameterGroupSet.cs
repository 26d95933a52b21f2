/*
 * Copies parameter groups into another group set. Each group whose runtime type matches the
 * DoCopyTo overload gets a new group created in the target and copies itself into it; other
 * elements are skipped through the caught RuntimeBinderException.
 */
using System;
using System.Collections.Generic;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    public class ParameterGroupSet : ModelObjectSetWithFactory<ParameterGroup>
    {
        internal ParameterGroupSet(ModelObject holderModelObject) : base(holderModelObject) { }

        public void CopyTo(ParameterGroupSet modelObject)
        {
            foreach (var parameterGroup in this)
            {
                try
                {
                    DoCopyTo((dynamic)parameterGroup, (dynamic)modelObject);
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // Ignoring a missing overload is the normal situation
                }
            }
        }

        private static void DoCopyTo(DataModelObject modelObject, ModelObjectSetWithFactory<ParameterGroup> parent)
        {
            // The new group is already in the target set when CopyTo runs, so its sections are
            // copied under a group that is in place.
            var newParameterGroup = parent.CreateAndAdd<ParameterGroup>();
            modelObject.CopyTo(newParameterGroup);
        }
    }
}
