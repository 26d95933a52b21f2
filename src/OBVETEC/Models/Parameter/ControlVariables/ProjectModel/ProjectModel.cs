/*
 * Holds the project-level control variable model, whose single root is a ProjectControlVariables
 * object, and supports serializing, versioning and merging it with a TU model. The root is created
 * through CreateProjectControlVariables and removed through MustDeleteMasterObject, and both keep
 * the base model's container bookkeeping and notifications in step with the field.
 * GetMergedProjectModel applies TU modifiability, start values, parameter file dependencies and
 * modifiable parameters to a clone and returns that clone.
 */
namespace Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel
{
    using System.Runtime.Serialization;
    using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;
    using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel;
    using Vector.Reusable.ModelFramework;

    [DataContract(Name = "ProjectControlVariableModel")]
    public class ProjectModel : SerializableModel
    {
        /// <summary>
        /// Stored by ModelWriter as FileFormatVersion and reported as CurrentVersion.
        /// </summary>
        internal const int CURRENT_VERSION = 3;
        private readonly ModelHierarchyWalkerStdImpl mModelHierarchyWalker;
        [DataMember(Name = "ProjectControlVariables")]
        [ModelRoot]
        private ProjectControlVariables mProjectControlVariables;

        public ProjectModel()
            : base()
        {

            mModelHierarchyWalker = new ModelHierarchyWalkerStdImpl();
        }


        public ProjectControlVariables ProjectControlVariables
        {
            get { return mProjectControlVariables; }
        }

        /// <summary>
        /// Replaces the current root with a new one; the container link is set before the creation
        /// notification is sent.
        /// </summary>
        public ProjectControlVariables CreateProjectControlVariables()
        {
            this.mProjectControlVariables = new ProjectControlVariables();
            ((IMasterObject)this.mProjectControlVariables).SetMasterContainer(this);

            ((IMasterObjectContainer)this).InternalModel.NotifyObjectCreated(this.mProjectControlVariables);
            return this.mProjectControlVariables;
        }

        protected override void DoDisposeModel()
        {
        }

        public override IModelHierarchyWalker ModelHierarchyWalker
        {
            get { return mModelHierarchyWalker; }
        }

        /// <summary>
        /// Acts only when the deleted object is the current root. The root is detached from its
        /// container and the deletion is announced before the field is cleared, after which
        /// ProjectControlVariables returns null.
        /// </summary>
        public override void MustDeleteMasterObject(ModelObject modelObject)
        {
            if (modelObject == mProjectControlVariables)
            {
                ((IMasterObject)mProjectControlVariables).ObjectDeletedFromMasterContainer();
                this.NotifyObjectDeleted(mProjectControlVariables);
                mProjectControlVariables = null;
            }
        }

        protected override int CurrentVersion
        {
            get { return CURRENT_VERSION; }
        }

        /// <summary>
        /// Returns null for every version, so no converter is offered.
        /// </summary>
        protected override IConvertVersion GetVersionConverterForVersion(int version)
        {
            return null;
        }

        /// <summary>
        /// All changes are made to the model returned by CloneModel, not to this one. The clone
        /// comes back unaltered when the TU model has no control variable values or the clone has
        /// no root; otherwise the TU entries are applied to it.
        /// </summary>
        public ProjectModel GetMergedProjectModel(TUModel tuModelToMerge)
        {
            ProjectModel modelNew = this.CloneModel<ProjectModel>(typeof(ProjectModel).Assembly);

            if (tuModelToMerge.TUControlVariableValues == null)
            {
                return modelNew;
            }

            if (modelNew.ProjectControlVariables == null)
            {
                return modelNew;
            }

            // TU and project entity types share names, so the TU types are written fully
            // qualified. A TU reference whose fully qualified name matches no project control
            // variable is skipped.
            foreach (Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities.ControlVariableRef controlVariableRef in tuModelToMerge.TUControlVariableValues.ControlVariableRefs)
            {
                var controlVariable = modelNew.ProjectControlVariables.ControlVariables.GetControlVariableByFullyQualifiedName(controlVariableRef.FullyQualifiedName);
                if (controlVariable != null)
                {
                    controlVariable.Modifiable = controlVariableRef.Modifiable;
                    var controlVariableValue = controlVariableRef.TUStartValue;
                    if (controlVariableValue != null)
                    {
                        // A predefined value matched by GetControlVariableValueByOtherValue is
                        // reused. Otherwise a new one is added with the TU value's
                        // PersistencyGuid, which is the key ModelWriter uses for value references,
                        // and its content is assigned from the TU value.
                        var controlVariablePredefinedValue = controlVariable.PreDefinedValues.GetControlVariableValueByOtherValue(controlVariableValue);
                        if (controlVariablePredefinedValue == null)
                        {
                            controlVariablePredefinedValue = controlVariable.PreDefinedValues.CreateAndAdd();
                            controlVariablePredefinedValue.PersistencyGuid = controlVariableValue.PersistencyGuid;
                            controlVariablePredefinedValue.Assign(controlVariableValue);
                        }
                        controlVariable.TUStartValue = controlVariablePredefinedValue;
                    }

                    foreach (Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities.ControlVariableValue t in controlVariableRef.ControlVariableValues)
                    {
                        // Only TU values with parameter file dependencies are merged. A new
                        // predefined value created here does not take the TU value's
                        // PersistencyGuid, unlike the start value above.
                        if (t.ParameterFileDependencies.Count > 0)
                        {
                            var controlVariablePredefinedValue =
                                controlVariable.PreDefinedValues.GetControlVariableValueByOtherValue(t);
                            if (controlVariablePredefinedValue == null)
                            {
                                controlVariablePredefinedValue = controlVariable.PreDefinedValues.CreateAndAdd();
                                controlVariablePredefinedValue.Assign(t);
                            }
                            // Keys are appended to whatever dependencies the matched predefined
                            // value already has.
                            foreach (var dependency in t.ParameterFileDependencies)
                            {
                                var parameterFileDependency = controlVariablePredefinedValue.ParameterFileDependencies.CreateAndAdd();
                                parameterFileDependency.ParameterFileKey = dependency.ParameterFileKey;
                            }
                        }
                    }
                }
            }

            // The project's modifiable parameters are replaced outright by the TU list, so an
            // empty TU list leaves none.
            modelNew.ProjectControlVariables.ModifiableParameters.Clear();
            foreach (Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities.ParameterRef parameterRef in tuModelToMerge.TUControlVariableValues.ModifiableParameters)
            {
                ModelObjectFactory.CreateParameterRef(modelNew.ProjectControlVariables, parameterRef.FullyQualifiedName, parameterRef.Modifiable);
            }
            
            return modelNew;
        }
    }
}
