/*
 * Walks a TUModel depth first: the model, its value set, each control-variable reference, each
 * value and each parameter file dependency. Each Visit method calls a Pre hook, then the children,
 * then a Post hook, and subclasses override the hooks; ReferenceFinder does this to search values
 * by persistency guid. VisitChildren and ResolveReferences are read anew at every node, so a hook
 * that changes them alters the rest of the walk.
 */
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Visitors
{
    public class ModelVisitor
    {
        public ModelVisitor()
        {
            // By default the walk descends into children but does not follow the start-value
            // reference.
            VisitChildren = true;
            ResolveReferences = false;
        }

        public bool VisitChildren
        {
            get;
            set;
        }
        
        public bool ResolveReferences
        {
            get;
            set;
        }

        protected virtual void PreVisitTUModel(TUModel item)
        {
        }

        public void VisitTUModel(TUModel item)
        {
            PreVisitTUModel(item);
            // The hooks run even for a null item; only the descent needs a non-null item and
            // VisitChildren set.
            if (VisitChildren && item != null)
            {
                VisitProjectControlVariables(item.TUControlVariableValues);
            }
            PostVisitTUModel(item);
        }

        protected virtual void PostVisitTUModel(TUModel item)
        {
        }

        protected virtual void PreVisitTUControlVariableValues(TUControlVariableValues item)
        {
        }

        public void VisitProjectControlVariables(TUControlVariableValues item)
        {
            PreVisitTUControlVariableValues(item);
            if (VisitChildren && item != null)
            {
                foreach (ControlVariableRef ce in item.ControlVariableRefs)
                {
                    VisitControlVariableRef(ce);
                }
            }
            PostVisitTUControlVariableValues(item);
        }

        protected virtual void PostVisitTUControlVariableValues(TUControlVariableValues item)
        {
        }

        protected virtual void PreVisitControlVariableRef(ControlVariableRef item)
        {
        }

        public void VisitControlVariableRef(ControlVariableRef item)
        {
            PreVisitControlVariableRef(item);
            // When references are resolved, the start value is visited before the listed values; a
            // null start value still runs the value hooks with null.
            if (ResolveReferences && item != null)
            {
                VisitControlVariableValue(item.TUStartValue);
            }

            if (VisitChildren && item != null)
            {
                // Clearing VisitChildren in a hook does not stop loops already running: remaining
                // siblings are still visited and get their Pre and Post hooks, only without their
                // children.
                foreach (ControlVariableValue ce in item.ControlVariableValues)
                {
                    VisitControlVariableValue(ce);
                }
            }
            PostVisitControlVariableRef(item);
        }

        protected virtual void PostVisitControlVariableRef(ControlVariableRef item)
        {
        }

        protected virtual void PreVisitControlVariableValue(ControlVariableValue item)
        {
        }

        public void VisitControlVariableValue(ControlVariableValue item)
        {
            PreVisitControlVariableValue(item);

            if (VisitChildren && item != null)
            {
                foreach (ParameterFileDependency pfd in item.ParameterFileDependencies)
                {
                    VisitParameterFileDependency(pfd);
                }
            }
            PostVisitControlVariableValue(item);
        }

        protected virtual void PostVisitControlVariableValue(ControlVariableValue item)
        {
        }

        protected virtual void PreVisitParameterFileDependency(ParameterFileDependency item)
        {
        }

        public void VisitParameterFileDependency(ParameterFileDependency item)
        {
            // Dependencies are leaves, so only the hooks run.
            PreVisitParameterFileDependency(item);

            PostVisitParameterFileDependency(item);
        }

        protected virtual void PostVisitParameterFileDependency(ParameterFileDependency item)
        {
        }
    }

    /// <summary>
    /// Finds the first ControlVariableValue whose PersistencyGuid equals the given string, and
    /// Reference stays null if none matches. Start values reached only through TUStartValue are
    /// searched only when ResolveReferences is set.
    /// </summary>
    public class ReferenceFinder : ModelVisitor
    {
        private readonly string mRef;

        public ReferenceFinder(string reference)
        {
            mRef = reference;
        }

        public DataModelObject Reference { get; private set; }

        protected override void PreVisitControlVariableValue(ControlVariableValue item)
        {
            // A missing value, such as an unset start value, is passed on as null.
            CheckReference(item, item != null ? item.PersistencyGuid : null);
        }

        private void CheckReference(DataModelObject item, string reference)
        {
            // Only the first match is kept. Reference and VisitChildren are never reset, so after
            // a match a later walk with this instance finds nothing new. A null search string
            // matches a value whose PersistencyGuid is null.
            if (Reference == null)
            {
                if ((item != null) && (reference == mRef))
                {
                    Reference = item;
                    VisitChildren = false;
                }
            }
        }
    }
}
