/*
 * Copies a set of control variable references into another set and finds one by its value text.
 * CopyTo walks the source set and dispatches each element at runtime to DoCopyTo, which creates a
 * new element in the target set and has the source element copy itself into it.
 */
using System;
using System.Collections.Generic;
using Vector.OBVETEC.Models.Parameter.Entities;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    public class ControlVariableRefSet : ModelObjectSetWithFactory<ControlVariableRef>
    {
        internal ControlVariableRefSet(ModelObject holderModelObject) : base(holderModelObject) { }

        public void CopyTo(ControlVariableRefSet modelObject)
        {
            foreach (var ctrlVarRef in this)
            {
                try
                {
                    // Both arguments are cast to dynamic, so the overload is picked by runtime
                    // types; an element that fits no DoCopyTo overload raises
                    // RuntimeBinderException and is skipped.
                    DoCopyTo((dynamic)ctrlVarRef, (dynamic)modelObject);
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // Ignoring a missing overload is the normal situation
                }
            }
        }

        private static void DoCopyTo(DataModelObject modelObject, ModelObjectSetWithFactory<ControlVariableRef> parent)
        {
            var newCtrlRef   = parent.CreateAndAdd<ControlVariableRef>();
            modelObject.CopyTo(newCtrlRef);
        }

        #region Query methods

        public ControlVariableRef GetCtrlVarByValueAsString(string valueAsString)
        {
            // Matches on ValueAsString; DefaultSelector.CopyTo uses this to relink a copied
            // selector to the reference with the same text in the target database.
            return GetObjectByStringIndex1(delegate(ControlVariableRef ctrlVar) { return ctrlVar.ValueAsString; }, valueAsString);
        }

        #endregion
    }
}
