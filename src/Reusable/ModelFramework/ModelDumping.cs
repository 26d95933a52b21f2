/*
 * Provides two internal dump sinks that receive model dump lines: one appends them to a
 * StringBuilder for later retrieval and one has an empty body. It also provides a disposable scope
 * that calls StartCollectingModelChangedEvent on the model when it is created and
 * EndCollectingModelChangedEvent when it is disposed. Used in a using block, this keeps the two
 * calls paired even when the block throws.
 */
using System;
using System.Text;

namespace Vector.Reusable.ModelFramework
{
    #region Model Dumping
    internal class TraceModelDumpSink : IModelDumpSink
    {
        #region IModelDumpSink Members

        public void DumpLine(string line)
        {
        }

        #endregion
    }

    /// <summary>
    /// Something accepting strings from the ModelDump entries
    /// </summary>
    internal class CollectToStringDumpSink : IModelDumpSink
    {
        #region IModelDumpSink Members

        public void DumpLine(string line)
        {
            // Each line gets a line terminator, and GetString returns everything gathered so far.
            mDumpContent.AppendLine(line);
        }

        public string GetString()
        {
            return mDumpContent.ToString();
        }

        private readonly StringBuilder mDumpContent = new StringBuilder();
        #endregion
    }
    #endregion

    #region Model Change Tracking
    public class CollectModelChangedEventForThisBlock : IDisposable
    {
        private readonly Model mModel;

        public CollectModelChangedEventForThisBlock(Model model)
        {
            mModel = model;
            // The start call is made at construction, so the object's lifetime brackets the
            // collection period.
            mModel.StartCollectingModelChangedEvent();
        }

        public void Dispose()
        {
            mModel.EndCollectingModelChangedEvent();
        }
    }
    #endregion
}
