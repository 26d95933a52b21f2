/*
 * Event arguments carrying one boolean that is set at construction and cannot change afterwards.
 */
using System;

namespace Vector.OBVETEC.Models.Parameter
{
    public class ParameterModelReloadInProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Internal, so only code in this assembly can create these arguments.
        /// </summary>
        internal ParameterModelReloadInProgressEventArgs(bool start)
        {
            Start = start;
        }

        public bool Start { get; private set; }
    }
}
