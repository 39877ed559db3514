/*
 * Settings bag read by RobustFileUploader: chunk size, the folder that holds session folders, and
 * the retry give-up time in seconds.
 */
using System.IO;

namespace Calrevel.PelvoLor.FileTransfer
{
    public class RobustFileUploaderSettings
    {
        public int ChunkSizeInBytes { get; set; }

        public DirectoryInfo WorkingFolder { get; set; }

        public int RetryTimeoutInSeconds { get; set; }
    }
}
