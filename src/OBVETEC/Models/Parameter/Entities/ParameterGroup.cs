/*
 * A parameter group has a name, a visibility flag and its parameter file sections, and sits under
 * a ParameterDB. Copying transfers the name and visibility first, then the sections.
 */
using System;
using System.Collections.Generic;
using Vector.Reusable.ModelFramework;


namespace Vector.OBVETEC.Models.Parameter.Entities
{
	public class ParameterGroup :  DataModelObject, IMasterObjectContainer
	{
        private string mName;

        private bool mVisible;


        public ParameterGroup()
        {
            // Going through the setter works here because setting true is never refused.
            Visible = true;
        }

        public ParameterDB ParameterDB
        {
            get { return LogicalParent as ParameterDB; }
        }

        #region Cloning

        [Child]
        private ParameterFileSectionSet mParameterFileSections;

        public ParameterFileSectionSet ParameterFileSections
        {
            get
            {
                return
                    CreateOrGetObjectSet(ref mParameterFileSections,
                        delegate { return new ParameterFileSectionSet(this); });
            }
        }

        public string Name
        {
            get { return mName; }
            set
            {
                if (mName == value)
                    return;

                SetProperty(mName, value, delegate(string val) { mName = val; });
           }
        }

        public override void CopyTo(ModelObject modelObject)
        {
            var newParameterGroup = modelObject as ParameterGroup;
            if (newParameterGroup == null)
            {
                return;
            }
            newParameterGroup.Name = Name;
            // The target's setter refuses false unless the target is at index 0. Copying a hidden
            // group to a target at index 2 therefore leaves the target visible, as its constructor
            // set it.
            newParameterGroup.Visible = Visible;

            ParameterFileSections.CopyTo(newParameterGroup.ParameterFileSections);
        }

        #endregion
        public void MustDeleteMasterObject(ModelObject modelObject)
        {
        }
        public bool Visible
        {
            get { return mVisible; }
            set
            {
                // Only the group at index 0 in its master container can be hidden, while true is
                // always accepted. The field is then written directly, without going through
                // SetProperty.
                if ((value == false) && (IndexInMasterContainer != 0))
                {
                    return;
                }

                mVisible = value;
            }
        }
	}
}
