using System;

namespace Calrevel.PelvoLor.FileTransfer
{
    /// <summary>
    /// Sent after each chunk attempt, whether it worked or failed.
    /// </summary>
    public class RobustFileUploaderStatusEventArgs
    {
        /// <summary>
        /// return the upload percentage compete - values 0 to 100
        /// </summary>
        public int PercentageComplete { get; set;}

        public TimeSpan RunningTime { get; set;}
    }
}
