/*
 * The parameter database owns the namespaces, the control variable references and the parameter
 * groups. Each set is created lazily on first access. Copying fills the target database's three
 * sets from this one's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
	public class ParameterDB : DataModelObject
	{
        #region Cloning

        // This method duplicates all Namespaces, all ParameterControlVariables,
        // all ParameterGroups from the source model to the target model: 
        // (calls doCopyTo on each of the above objects eventually passing down the target model).
        public override void CopyTo(ModelObject modelObject)
        {
            var newModel = modelObject as ParameterDB;
            if (newModel == null)
            {
                return;
            }
            // Order matters: groups lead down to sections whose parameters and default selectors
            // look up namespaces and control variable references in the target database by value
            // text. Those two sets must therefore be filled first, or the copied links stay null.
            Namespaces.CopyTo(newModel.Namespaces);
            ControlVariableRefs.CopyTo(newModel.ControlVariableRefs);
            ParameterGroups.CopyTo(newModel.ParameterGroups);
        }

        #endregion Cloning


        #region Object sets

        [Child] private ParameterGroupSet mParameterGroups;
        [Child] private NamespaceSet mNamespaces;
        [Child] private ControlVariableRefSet mControlVariables;

        public ParameterGroupSet ParameterGroups
        {
            get { return CreateOrGetObjectSet(ref mParameterGroups, delegate { return new ParameterGroupSet(this); }); }
        }


        public NamespaceSet Namespaces
        {
            get { return CreateOrGetObjectSet(ref mNamespaces, delegate { return new NamespaceSet(this); }); }
        }


        public ControlVariableRefSet ControlVariableRefs
        {
            get
            {
                return CreateOrGetObjectSet(ref mControlVariables,
                    delegate { return new ControlVariableRefSet(this); });
            }
        }


        #endregion
    }
}
