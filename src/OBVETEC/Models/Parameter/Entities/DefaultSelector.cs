/*
 * A default selector links a parameter file section's selector with a control variable reference
 * it depends on. Copying re-resolves both links by value text inside the target's own section and
 * database, so the copy never points at the source's objects. Deleting the linked selector deletes
 * the default selector itself.
 */
using System;
using Vector.OBVETEC.Models.Parameter.ModelCommon;
using Vector.Reusable.ModelFramework;


namespace Vector.OBVETEC.Models.Parameter.Entities
{
    public class DefaultSelector : DataModelObject, IModelObjectLinkSource
    {
        [Link(Type = (int)EnumLinkType.DefaultSelector2ControlVariable)]
        ControlVariableRef mCtrlVarDependency;

        [Link(Type = (int)EnumLinkType.DefaultSelector2Selector)]
        Selector mSelector;

        public ControlVariableRef CtrlVarDependency
        {
            get
            {
                return mCtrlVarDependency;
            }
            set
            {
                SetSingleRef<ControlVariableRef>(ref mCtrlVarDependency, value,
                    delegate(ControlVariableRef val) { mCtrlVarDependency = val; });
            }
        }
 
        public Selector Selector
        {
            get
            {
                return mSelector;
            }
            set
            {
                SetSingleRef<Selector>(ref mSelector, value, 
                    delegate(Selector val) { mSelector = val; });
            }
        }

        public ParameterFileSection ParentSection
        {
            get { return LogicalParent as ParameterFileSection; }
        }

        public override void CopyTo(ModelObject modelObject)
        {
            var newDefaultSelector = modelObject as DefaultSelector;
            // A target of any other type is left untouched.
            if (newDefaultSelector == null)
            {
                return;
            }
            // The target must already sit in a parameter file section, because ParentSection is
            // dereferenced here without a null check.
            var selector = this.Selector;
            if (selector != null)
            {
                // Looked up in the target's section by value text; a missing match leaves null.
                newDefaultSelector.Selector = newDefaultSelector.ParentSection.Selectors.GetSelectorByValueAsString(selector.ValueAsString);
            }

            var ctrlVarDep = CtrlVarDependency;
            if (ctrlVarDep != null)
            {
                // Resolved by value text in the target database's ControlVariableRefs.
                // ParameterDB.CopyTo fills that set before the parameter groups, so a match can be
                // found here.
                newDefaultSelector.CtrlVarDependency = newDefaultSelector.ParentSection.ParameterDB.ControlVariableRefs.GetCtrlVarByValueAsString(ctrlVarDep.ValueAsString);
            } 
        }

        #region IModelObjectLinkSource Members

        /// <summary>
        /// Only the selector link is handled; when the linked control variable reference is
        /// removed, this method does not delete the default selector.
        /// </summary>
        public void LinkedObjectDeleted(ModelObject linkDestination)
        {
            if (linkDestination == mSelector)
            {
                // Selector has been removed, that means no defaultSelector anymore
                Delete();
            }
        }

        #endregion

    }

}
