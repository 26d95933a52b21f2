using System;


namespace Vector.Reusable.ModelFramework
{
    /// <summary>
    /// Marks a class to be a model root
    /// </summary>
    public class ModelRootAttribute : Attribute
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ModelRootAttribute() 
        {
        }
    }

    /// <summary>
    /// Marks a field to be a child object collection in the structural tree
    /// </summary>
    public class ChildAttribute : Attribute 
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ChildAttribute() 
        { 
        }
    }

    /// <summary>
    /// Marks a field as unique identifier used to find the according object in the master collection 
    /// during xml read.
    /// </summary>
    public class DumpIdentifierAttribute : Attribute 
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DumpIdentifierAttribute() 
        {
        }
    }

    /// <summary>
    /// Marks a field as cross reference to avoid change detection for such fields.
    /// Still change detection for the link target exists.
    /// </summary>
    public class LinkAttribute : Attribute 
    {
        /// <summary>
        /// Type can be used as filter if the link is member of an enum.
        /// -1 is invalid and means no value was set.
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public LinkAttribute()
        {
            // -1 marks that no Type was set.
            Type = -1;
        }
    }
}
