/*
 * An exception type with the usual constructor set, so it can carry a message, wrap an underlying
 * exception and be serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Vector.Reusable.UndoFramework.Core
{
    [Serializable]
    public class VUndoRedoException : Exception
    {
        //
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
        //

        public VUndoRedoException()
        {
        }

        public VUndoRedoException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, so callers can still see the underlying
        /// failure.
        /// </summary>
        public VUndoRedoException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, as the Serializable attribute requires.
        /// </summary>
        protected VUndoRedoException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
