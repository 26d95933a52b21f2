/*
 * Holds namespaces, copies them into another set, and finds the namespace in this set that
 * corresponds to one from another model. Copying uses the same runtime-dispatched DoCopyTo pattern
 * as the other sets. Lookups match on ValueAsString, and a null result means no match, which the
 * recursive lookup relies on when it falls back to the parent chain.
 */
using System;
using System.Collections.Generic;
using Vector.OBVETEC.Models.Parameter.ModelCommon;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    public class NamespaceSet : ModelObjectSetWithFactory<Namespace>
    {
        internal NamespaceSet(ModelObject holderModelObject) : base(holderModelObject) { }

        public void CopyTo(NamespaceSet modelObject)
        {
            foreach (var ns in this)
            {
                try
                {
                    DoCopyTo((dynamic)ns, (dynamic)modelObject);
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // Ignoring a missing overload is the normal situation
                }
            }
        }

        private static void DoCopyTo(DataModelObject modelObject, ModelObjectSetWithFactory<Namespace> parent)
        {
            var newNamespace = parent.CreateAndAdd<Namespace>();
            modelObject.CopyTo(newNamespace);
        }

        #region Query methods

        public Namespace GetNamespaceByValueAsString(string valueAsString)
        {
            return GetObjectByStringIndex1(delegate(Namespace ns)
                {
                    return ns.ValueAsString;
                }, valueAsString);
        }

        /// <summary>
        /// Tries a direct match among this set's namespaces first. If that fails, it resolves the
        /// source's parent recursively and searches that parent's child namespaces. Example: source
        /// B sits under A, and B exists here only as a child of A; the direct lookup for B fails,
        /// the recursion finds A, and A.ChildNamespaces yields B. Null input gives null, and a
        /// direct match with the same text wins over a nested one.
        /// </summary>
        public Namespace GetNamespaceByNsAndChildNsName(Namespace srcNamespace)
        {
            Namespace dstNs = null;
            if (srcNamespace != null)
            {
                dstNs = GetNamespaceByValueAsString(srcNamespace.ValueAsString);
                if (dstNs == null && (srcNamespace.ParentNamespace != null))
                {
                    dstNs = GetNamespaceByNsAndChildNsName(srcNamespace.ParentNamespace);
                    if (dstNs != null)
                    {
                        dstNs = dstNs.ChildNamespaces.GetNamespaceByValueAsString(srcNamespace.ValueAsString);
                    }
                }
            }
            return dstNs;
        }

        #endregion
    }
}
