using System.Diagnostics;

namespace Vector.Reusable.ModelFramework
{
	public class GroupSetPropertyActions : System.IDisposable
	{
		private readonly ModelObject mModelObject;

		public GroupSetPropertyActions(ModelObject modelObject)
		{
			mModelObject = modelObject;

			// If no transaction is used then simply bail
			if (modelObject.InternalModel.ActionManager == null)
			{
				return;
			}
			mModelObject.InternalModel.InitOrGetSetPropertyGroupAction(modelObject);
		}

		public void Dispose()
		{
			// If no transaction is used then simply bail
			if (mModelObject.InternalModel.ActionManager == null)
			{
				return;
			}
			var action = mModelObject.InternalModel.GetSetPropertyGroupAction(mModelObject);
			// The group opened in the constructor must still exist when this instance is disposed.
			Trace.Assert(action != null);
			mModelObject.InternalModel.FinishSetPropertyGroupAction(mModelObject);
		}
	}
}
