/*
 * A named control-variable reference in the parameter database, optionally linked to a Namespace.
 * Changes go through the framework's property setters, and the link is cleared when its namespace
 * is deleted.
 */
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    public class ControlVariableRef : DataModelObject,
        IModelObjectLinkSource
    {
        [DumpIdentifier]
        private string mName = string.Empty;


        [Link(Type = (int)EnumLinkType.ControlVariable2Namespace)]
        private Namespace mNamespace;

        public string Name
        {
            get { return mName; }
            set
            {
                if (mName == value)
                {
                    return;
                }
                SetProperty(mName, value, val => mName = val);
            }
        }

        public Namespace Namespace
        {
            get { return mNamespace; }
            set
            {
                SetSingleRef<Namespace>(ref mNamespace, value, val => mNamespace = val);
            }
        }

        public string ValueAsString
        {
            get
            {
                // Joins the namespace's FullyQualifiedName and Name with ::. A namespace named
                // A::B with Name X gives A::B::X; without a namespace the result is just X.
                string namespaceQualifier = "";
                if (Namespace != null)
                {
                    namespaceQualifier = Namespace.FullyQualifiedName;
                    namespaceQualifier += "::";
                }
                return namespaceQualifier + Name;
            }
        }

        public ParameterDB ParameterDB
        {
            get { return LogicalParent as ParameterDB; }
        }

        public override void CopyTo(ModelObject modelObject)
        {
            var ctrlRef = modelObject as ControlVariableRef;
            if (ctrlRef == null)
            {
                return;
            }
            
            ctrlRef.Name = Name;

            var ns = Namespace;
            if (ns != null)
            {
                // The namespace is looked up in the target's own ParameterDB rather than shared
                // between databases, so the target must already sit under a ParameterDB.
                ctrlRef.Namespace = ctrlRef.ParameterDB.Namespaces.GetNamespaceByNsAndChildNsName(ns);
            }
        }

        // implementation of IModelObjectLinkSource
        public void LinkedObjectDeleted(ModelObject linkDestination)
        {
            // Once the linked namespace is deleted, the field is cleared directly, outside
            // SetSingleRef; deletions of other objects are ignored.
            if (ReferenceEquals(linkDestination, mNamespace))
            {
                mNamespace = null;
            }
        }
    }
}
