/*
 * Holds a single TUControlVariableValues root for data-contract serialization and the model
 * framework, at file format version 1 with no converter for any other version. The root is created
 * through CreateTUControlVariableValues, which ties it to this model and reports it, and is
 * removed through MustDeleteMasterObject.
 */
using System.Runtime.Serialization;
using Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities;
using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel
{
    [DataContract(Name="TUControlVariableModel")]
    public class TUModel : SerializableModel
    {
        /// <summary>
        /// Shared with the writer, which stores it as FileFormatVersion, and returned by
        /// CurrentVersion.
        /// </summary>
        internal const int CURRENT_VERSION = 1;

        private readonly ModelHierarchyWalkerStdImpl mModelHierarchyWalker;

        [ModelRoot]
        [DataMember(Name = "TUControlVariableValues")]
        private TUControlVariableValues mTUControlVariableValues;

        public TUModel()
        {
            mModelHierarchyWalker = new ModelHierarchyWalkerStdImpl();
        }

        public TUControlVariableValues TUControlVariableValues
        {
            get { return mTUControlVariableValues; }
        }

        public TUControlVariableValues CreateTUControlVariableValues()
        {
            // Replaces whatever root was held; the new object is given this model as master
            // container before its creation is reported.
            mTUControlVariableValues = new TUControlVariableValues();
            mTUControlVariableValues.SetMasterContainer(this);
            InternalModel.NotifyObjectCreated(mTUControlVariableValues);
            return mTUControlVariableValues;
        }

        protected override void DoDisposeModel()
        {
        }

        public override IModelHierarchyWalker ModelHierarchyWalker
        {
            get
            {
                return mModelHierarchyWalker;
            }
        }

        public override void MustDeleteMasterObject(ModelObject modelObject)
        {
            // Only the current root is handled and any other object is ignored; the field is
            // cleared only after the object is told and the deletion is reported.
            if (ReferenceEquals(modelObject, mTUControlVariableValues))
            {
                mTUControlVariableValues.ObjectDeletedFromMasterContainer();
                NotifyObjectDeleted(mTUControlVariableValues);
                mTUControlVariableValues = null;
            }
        }


        protected override int CurrentVersion
        {
            get { return TUModel.CURRENT_VERSION; }
        }

        protected override IConvertVersion GetVersionConverterForVersion(int version)
        {
            // Null for every version, so no converter is supplied.
            return null;
        }
    }
}
