/*
 * Copies parameters into another parameter set with the same pattern: runtime dispatch to
 * DoCopyTo, which creates the target parameter and lets the source fill it. Elements with no
 * matching overload are skipped.
 */
using System;
using System.Collections.Generic;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    public class ParameterSet : ModelObjectSetWithFactory<Parameter>
    {
        internal ParameterSet(ModelObject holderModelObject) : base(holderModelObject) { }

        public void CopyTo(ParameterSet modelObject)
        {
            foreach (var parameter in this)
            {
                try
                {
                    DoCopyTo((dynamic)parameter, (dynamic)modelObject);
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // Ignoring a missing overload is the normal situation
                }
            }
        }

        private static void DoCopyTo(DataModelObject modelObject, ModelObjectSetWithFactory<Parameter> parent)
        {
            // Created and added before copying, because Parameter.CopyTo reads the target's
            // ParameterDB through its parent, so the target must already be placed.
            var newparameter = parent.CreateAndAdd<Parameter>();
            modelObject.CopyTo(newparameter);
        }
    }
}
