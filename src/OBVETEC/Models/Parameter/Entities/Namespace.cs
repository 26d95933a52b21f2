/*
 * Represents a named node in a tree of namespaces: the parent comes from LogicalParent, and the
 * children live in a NamespaceSet that is created on first use. The fully qualified name is built
 * along the parent chain using a shared separator, and it also serves as the string value.
 * Equality is split: the == and != operators compare fully qualified names, while Equals and
 * GetHashCode compare the node's own name and its child set.
 */
using System;
using System.Collections.Generic;
using Vector.OBVETEC.Models.Parameter.ModelCommon;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    /// <summary>
    /// The Namespace class group parameters and provides more individualized functionality to a
    /// group of parameters.
    /// </summary>
    public class Namespace : DataModelObject,INamespace
    {
        [DumpIdentifier]
        private string mName = string.Empty;
        [Child]
        private NamespaceSet mChildNamespaces;

        public string Name
        {
            get { return mName; }
            set
            {
                // Returning early on an equal value keeps SetProperty from being called for an
                // assignment that changes nothing.
                if(mName == value)
                {
                    return;
                }

                SetProperty(mName, value, val => mName = val);
            }
        }

        public string FullyQualifiedName
        {
            get { return this.GetFullyQualifiedName(NamespaceExt.sNamespaceSeparator); }
        }

        public Namespace ParentNamespace
        {
            get { return LogicalParent as Namespace; }
        }

        INamespace INamespace.ParentNamespace
        {
            get { return LogicalParent as Namespace; }
        }

        public NamespaceSet ChildNamespaces
        {
            // The set is created with this node as its owner the first time it is read, so the
            // getter never returns null to callers.
            get { return CreateOrGetObjectSet<NamespaceSet>(ref mChildNamespaces, () => new NamespaceSet(this)); }
        }

        public string ValueAsString
        {
            get
            {
                return FullyQualifiedName;
            }
        }

        public override void CopyTo(ModelObject modelObject)
        {
            var ns = modelObject as Namespace;
            // A target that is not a Namespace is left untouched; otherwise the name is copied
            // first, then the children are copied recursively into the target's own set.
            if(null != ns)
            {
                ns.Name = Name;
                ChildNamespaces.CopyTo(ns.ChildNamespaces);
            }
        }
		
        public static bool operator == (Namespace a, Namespace b)
        {
            // The casts to object make these null checks use reference comparison instead of
            // calling this operator recursively.
            if((object)a == null && (object)b == null)
            {
                return true;
            }
            // Exactly one operand being null yields false, so the name comparison below only ever
            // runs with both operands non-null.
            if( ((((object)a != null) && ((object)b == null)) || (((object)b != null) && ((object)a == null))))
            {
                return false;
            }

            return string.Equals(a.FullyQualifiedName, b.FullyQualifiedName);
        }

        public static bool operator != (Namespace a, Namespace b)
        {
            return (!(a==b));
        }

        #region override Get Hash code and Equals
        protected bool Equals(Namespace other)
        {
            // The parent is not compared here, so two nodes with the same name and equal child
            // sets under different parents are Equals, although == would tell them apart by full
            // name.
            return string.Equals(mName, other.mName) && Equals(mChildNamespaces, other.mChildNamespaces);
        }

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(null, obj))
            {
                return false;
            }
            if(ReferenceEquals(this, obj))
            {
                return true;
            }
            if(obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((Namespace) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The name hash is multiplied by 397 and XORed with the child-set hash; unchecked
                // lets the product wrap instead of throwing.
                return ((mName != null ? mName.GetHashCode() : 0) * 397) ^
                (mChildNamespaces != null ? mChildNamespaces.GetHashCode() : 0);
            }
        }
        #endregion
    }
}
