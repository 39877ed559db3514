/*
 * Settings bag for RobustFileDownloader: a working folder and a retry timeout.
 */
using System.IO;

namespace Calrevel.PelvoLor.FileTransfer
{
    public class RobustFileDownloaderSettings
    {
        public DirectoryInfo WorkingFolder { get; set; }

        public int RetryTimeoutInSeconds { get; set; }
    }
}
