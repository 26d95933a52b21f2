/*
 * Owns the root ParameterDB of a parameter model and the services around it. It handles creating
 * and deleting that root, and replacing its content from another model between two
 * reload-in-progress events. It runs undo and redo through the action manager made in the
 * constructor and keeps two best-fitting value-type caches. It also has a pass that pads
 * struct-list dependencies to equal lengths. CopyFrom needs no earlier CreateParameterDB call,
 * because it creates the root itself when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.OBVETEC.Models.Parameter.Entities;
using Vector.OBVETEC.Models.Parameter.Reusables;
using Vector.Reusable.ModelFramework;
using Vector.Reusable.UndoFramework.Core;

namespace Vector.OBVETEC.Models.Parameter
{
    /// <summary>
    /// implements all methods and properties for ParmaterModel-Object
    /// </summary>
    public class ParameterModel : Model, IFileNameAspect
    {
        /// <summary>
        /// Event to watch if the "ParameterModelReloadInProgress" is startet/ended.
        /// if "true" means startet and "false" means ended
        /// </summary>
        public event EventHandler<ParameterModelReloadInProgressEventArgs> ParameterModelReloadInProgress;

        #region c'tor

        /// <summary>
        /// The action manager exists from construction, so the undo and redo members below work
        /// before any ParameterDB has been created.
        /// </summary>
        public ParameterModel()
        {
            mModelHierarchyWalker = new ModelHierarchyWalkerStdImpl();
            FileName = string.Empty;
            ActionManager = new VActionManager();
        }

        #endregion

        /// <summary>
        /// copy the old model to the new model object
        /// </summary>
        public void CopyFrom(ParameterModel source)
        {
            // A source without a root leaves this model unchanged, and no reload event fires.
            if (source.mParameterDB == null)
            {
                return;
            }

            if (mParameterDB == null)
            {
                CreateParameterDB();
            }

            // The start event fires before the three top-level sets are emptied, and the end event
            // fires after the source root has copied itself in. Every change made by the reload
            // falls between the two notifications.
            Fire_ParameterModelReloadInProgress(true);

            ParameterDB.ParameterGroups.Clear();
            ParameterDB.ControlVariableRefs.Clear();
            ParameterDB.Namespaces.Clear();

            source.ParameterDB.CopyTo(mParameterDB);

            Fire_ParameterModelReloadInProgress(false);
        }

        /// <summary>
        /// The event field is null while nobody subscribes, which is why it is checked before
        /// raising.
        /// </summary>
        private void Fire_ParameterModelReloadInProgress(bool start)
        {
            if (ParameterModelReloadInProgress != null)
            {
                ParameterModelReloadInProgress(this, new ParameterModelReloadInProgressEventArgs(start));
            }
        }

        #region model implementation

        /// <summary>
        /// This is the only root object. It is null until CreateParameterDB or CopyFrom runs, and
        /// again after MustDeleteMasterObject removes it, so the ParameterDB property can return
        /// null.
        /// </summary>
        [ModelRoot]
        private ParameterDB mParameterDB;

        /// <summary>
        /// gets the created ParameterDB-Object
        /// </summary>
        public ParameterDB ParameterDB
        {
            get { return mParameterDB; }
        }

        /// <summary>
        /// creates the ParameterDB object, and adds it to the model
        /// </summary>
        public ParameterDB CreateParameterDB()
        {
            // add the object to the model
            mParameterDB = new ParameterDB();
            ((IMasterObject)mParameterDB).SetMasterContainer(this);
            ((IMasterObjectContainer)this).InternalModel.NotifyObjectCreated(mParameterDB);

            return mParameterDB;
        }

        protected override void DoDisposeModel()
        {
            // nothing to do
        }

        private readonly ModelHierarchyWalkerStdImpl mModelHierarchyWalker;

        public override IModelHierarchyWalker ModelHierarchyWalker
        {
            get { return mModelHierarchyWalker; }
        }

        /// <summary>
        /// Only the root itself is handled here, and any other object is ignored. The root is told
        /// it left its container, then the deletion is announced, and only then is the field
        /// cleared.
        /// </summary>
        public override void MustDeleteMasterObject(ModelObject modelObject)
        {
            if (modelObject == mParameterDB)
            {
                ((IMasterObject)mParameterDB).ObjectDeletedFromMasterContainer();
                NotifyObjectDeleted(mParameterDB);
                mParameterDB = null;
            }
        }

        #endregion

        #region IFileNameAspect-Implementation

        private string mFileName = string.Empty;

        public string FileName
        {
            get { return mFileName; }
            set
            {
                mFileName = value;
            }
        }

        #endregion

        #region undo/redo

        /// <summary>
        /// flag if an undo operation is possible
        /// </summary>
        public bool CanUndo
        {
            // Reads false instead of throwing when there is no action manager; CanRedo and
            // IsActionExecuting behave the same way.
            get { return (ActionManager != null) && ActionManager.CanUndo; }
        }

        /// <summary>
        /// flag if an redo operation is possible
        /// </summary>
        public bool CanRedo
        {
            get { return (ActionManager != null) && ActionManager.CanRedo; }
        }

        /// <summary>
        /// undo the last operation
        /// </summary>
        public void Undo()
        {
            if ((ActionManager == null) || (!ActionManager.CanUndo))
            {
                return;
            }

            ActionManager.Undo();
            // If undoing returns the action stack to the last saved point, the dirty flag is reset
            // and the model no longer counts as changed.
            if (ActionManager.IsModelInLastSavedState)
            {
                ResetDirtyFlag();
            }
        }

        /// <summary>
        /// redo the last operation
        /// </summary>
        public void Redo()
        {
            if ((ActionManager == null) || (!ActionManager.CanRedo))
            {
                return;
            }

            ActionManager.Redo();
            // Redo applies the same rule: reaching the last saved point by redoing also resets the
            // dirty flag.
            if (ActionManager.IsModelInLastSavedState)
            {
                ResetDirtyFlag();
            }

        }

        /// <summary>
        /// flag if an action is currently executing
        /// </summary>
        public bool IsActionExecuting
        {
            get { return (ActionManager != null) && ActionManager.ActionIsExecuting; }
        }

        /// <summary>
        /// clears the action stacks
        /// </summary>
        public void ClearActions()
        {
            if (ActionManager == null)
            {
                return;
            }

            ActionManager.Clear();
        }

        #endregion


        #region BestFittingType implementation

        /// <summary>
        /// Both caches are created once and live as long as the model; InvalidateCaches empties
        /// them together rather than replacing them.
        /// </summary>
        private readonly BestFittingValueTypeCache mBestFittingValueTypeCache = new BestFittingValueTypeCache();

        internal BestFittingValueTypeCache BestFittingValueTypeCache
        {
            get { return mBestFittingValueTypeCache; }
        }

        private readonly BestFittingTechnicalValueTypeCache mBestFittingTechnicalValueTypeCache =
            new BestFittingTechnicalValueTypeCache();

        internal BestFittingTechnicalValueTypeCache BestFittingTechnicalValueTypeCache
        {
            get { return mBestFittingTechnicalValueTypeCache; }
        }

        internal void InvalidateCaches()
        {
            mBestFittingTechnicalValueTypeCache.InvalidateCache();
            mBestFittingValueTypeCache.InvalidateCache();
        }
        #endregion

       
        #region Lines length adjuster

        /// <summary>
        /// Works on each struct-list section separately and makes every list in it carry the same
        /// selectors with equal value counts. The first pass collects, per selector, the largest
        /// value count found in any list of any struct. The second pass adds the missing
        /// dependencies and appends values. Example: struct A's list has S1 with 2 values, and
        /// struct B's list has S1 with 4 values and S2 with 1. The map becomes {S1:4, S2:1}. A
        /// gains an S2 dependency, then 2 more S1 values and 1 S2 value, while B is left as it is.
        /// </summary>
        public void AdjustParameterStructListLengthsForParameterServer()
        {
            if (ParameterDB == null)
            {
                return;
            }

            foreach (var group in ParameterDB.ParameterGroups)
            {
                foreach (var section in group.ParameterFileSections.OfType<StructListParameterFileSection>())
                {
                    // fill the number of lines in the valuesDict for each structIndex
                    var valuesDict = new NullableDictionary<Selector, int>();
                    foreach (var paramStruct in section.ParameterStructList)
                    {
                        foreach (var paramList in paramStruct.ParameterLists)
                        {
                            foreach (var paramListDep in paramList.ParameterValueListDependencies)
                            {
                                // The first time a selector is seen it records that dependency's
                                // count; later sightings keep only the larger count.
                                if (!valuesDict.ContainsKey(paramListDep.Selector))
                                {
                                    valuesDict.Add(paramListDep.Selector, paramListDep.Values.Count);
                                }
                                else
                                {
                                    valuesDict[paramListDep.Selector] = Math.Max(
                                        valuesDict[paramListDep.Selector],
                                        paramListDep.Values.Count);
                                }
                            }
                        }
                    }

                    // Padding starts only after every struct is scanned, so the selectors and
                    // lengths of later structs count for earlier ones too.
                    foreach (var paramStruct in section.ParameterStructList)
                    {
                        // add empty line deps to struct-lists, where there are dependencies for other structs missing
                        foreach (var paramList in paramStruct.ParameterLists)
                        {
                            // The search for missing selectors runs only when this list has fewer
                            // dependencies than the section has distinct selectors.
                            var differ = valuesDict.Keys.Count - paramList.ParameterValueListDependencies.Count;
                            if (differ > 0)
                            {
                                // for each missing ParamterDependency create a new one
                                foreach (var sel in valuesDict.Keys)
                                {
                                    if (!paramList.ParameterValueListDependencies.Any(d => d.Selector == sel))
                                    {
                                        // The new dependency starts with no values; the loop below
                                        // pads it to the recorded maximum for its selector.
                                        var paramDep = paramList.ParameterValueListDependencies.CreateAndAdd();
                                        paramDep.Selector = sel;
                                    }
                                }
                            }
                            foreach (var paramDep in paramList.ParameterValueListDependencies)
                            {
                                // This lookup cannot miss. Every existing dependency in the
                                // section was recorded in the first pass, and each added one takes
                                // its selector from the map's keys.
                                var delta = valuesDict[paramDep.Selector] - paramDep.Values.Count;
                                if (delta > 0)
                                {
                                    for (var cnt = 0; cnt < delta; cnt++)
                                    {
                                        // Each padding value is a new default item appended at the
                                        // end, so the existing values keep their positions.
                                        paramDep.Values.CreateAndAdd();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

    }
}
