/*
 * Uploads a file to a URL in fixed-size pieces. Upload first splits the source into numbered
 * ".part" files inside a per-upload folder under the working folder. UploadChunks then posts them
 * in order, each with a "chunkMetaData" query parameter that carries the virtual name, chunk
 * number, chunk total and file size. A failed chunk is retried, unless it is the first chunk or
 * the give-up time since Upload began has passed. After every attempt, subscribers to
 * RobustFileUploadStatusEvent receive the percentage done and the running time. The per-upload
 * folder is deleted whether the upload succeeds or throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Calrevel.PelvoLor.FileTransfer
{
    public class RobustFileUploader
    {
        private readonly DirectoryInfo _sessionWorkingFolder;
        private readonly FileInfo _sourceFile;
        private readonly int _chunkSizeInBytes;
        private readonly Uri _destinationUrl;
        private readonly long _fileLengthInBytes;
        private readonly int _giveUpTimeInSeconds;
        private readonly string _virtualFileName;
        private DateTime _uploadStartTime;

        public RobustFileUploader(FileInfo sourceFile, Uri destinationUrl, RobustFileUploaderSettings settings)
        {
            _sourceFile = sourceFile;
            _destinationUrl = destinationUrl;

            var workingFolder = settings.WorkingFolder;

            _chunkSizeInBytes = settings.ChunkSizeInBytes;
            _giveUpTimeInSeconds = settings.RetryTimeoutInSeconds;

            // A 32-character hex GUID plus the source extension, e.g. "…e4.mp4". It names both the
            // session folder and the upload sent to the server, so each uploader instance has its
            // own folder.
            _virtualFileName = Guid.NewGuid().ToString().Replace("-", "") + _sourceFile.Extension;

            _sessionWorkingFolder = new DirectoryInfo(Path.Combine(workingFolder.FullName, _virtualFileName));

            // The length is captured once, at construction. A file missing at that moment leaves
            // it 0, but Upload then throws anyway.
            if (_sourceFile.Exists)
                _fileLengthInBytes = _sourceFile.Length;
        }

        public delegate void RobustFileUploadStatusEventEventHandler(RobustFileUploaderStatusEventArgs uploadFileStatus);

        public event RobustFileUploadStatusEventEventHandler RobustFileUploadStatusEvent;


        public void Upload()
        {

            // The start time is set before any work, so chunk writing counts toward the give-up
            // time that is checked during upload.
            _uploadStartTime = DateTime.Now;

            // This throw happens outside the try, so no session folder has been made yet and none
            // needs cleaning.
            if (!_sourceFile.Exists)
                throw new InvalidDataException($"Could not find source file at {_sourceFile.FullName}");

            try
            {
                WriteChunksToTempFolder();
                UploadChunks();
            }
            finally
            {
                // Delete(true) removes the folder together with every chunk file, whether or not
                // the upload completed.
                if (Directory.Exists(_sessionWorkingFolder.FullName))
                    _sessionWorkingFolder.Delete(true);
            }
        }

        private void WriteChunksToTempFolder()
        {

            if (!_sessionWorkingFolder.Exists)
                _sessionWorkingFolder.Create();

            // The buffer is sized to one chunk. A chunk size of 0 makes an empty buffer, so
            // bytesRead stays 0 and no chunks are written.
            var localBuffer = new byte[_chunkSizeInBytes];
            var chunkNumber = 1;
            using (var fileStream = _sourceFile.OpenRead())
                while (true)
                {
                    int bytesRead = 0;
                    // Keeps reading until the buffer is full or the stream ends, because a single
                    // Read may return fewer bytes. This makes every chunk except the last exactly
                    // _chunkSizeInBytes long.
                    while (bytesRead < localBuffer.Length)
                    {
                        int read = fileStream.Read(localBuffer, bytesRead, localBuffer.Length - bytesRead);
                        if (read == 0)
                            break;

                        bytesRead += read;
                    }

                    //At the end of stream - no need to store empty file
                    if (bytesRead == 0)
                        break;

                    // The number is zero-padded to 10 digits. For example, a 2,500-byte file with
                    // 1,000-byte chunks gives 0000000001.part and 0000000002.part of 1,000 bytes
                    // each, then 0000000003.part of 500 bytes.
                    var chunkFile = new FileInfo(Path.Combine(_sessionWorkingFolder.FullName, chunkNumber.ToString(CultureInfo.InvariantCulture).PadLeft(10, '0') + ".part"));
                    using (var chunkStream = chunkFile.OpenWrite())
                    {
                        chunkStream.Write(localBuffer, 0, bytesRead);
                        chunkStream.Close();
                    }

                    //At the end of the last chunk - no need to store an endless stream of empty files                     
                    if (bytesRead != _chunkSizeInBytes)
                        break;

                    chunkNumber++;
                }
        }

        private void UploadChunks()
        {
            // The files are taken in name order, which the padded names make chunk order, because
            // the array index is sent as the chunk number.
            var files = _sessionWorkingFolder.GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal).ToArray();
            // The index is 0-based and is only advanced on success, so a failed chunk is resent on
            // the next pass with no pause.
            var chunkNumberToUpload = 0;
            while (chunkNumberToUpload < files.Length)
            {
                var chunkFile = files[chunkNumberToUpload];

                try
                {
                    SendChunk(chunkFile, chunkNumberToUpload + 1, files.Length, _fileLengthInBytes);
                    //Success - Move onto the next chunk!!
                    chunkNumberToUpload++;
                }
                catch (Exception)
                {
                    //If we've never successfully uploaded any chunks to the server, assume destination is permenantly unavailable and throw exception
                    if (chunkNumberToUpload == 0)
                    {
                        throw;
                    }

                    //If we've succesfully uploaded some chunks already, then we carry on and assume we can defintely will resume at a later date
                    var runningTime = DateTime.Now.Subtract(_uploadStartTime).TotalSeconds;
                    if (runningTime > _giveUpTimeInSeconds)
                    {
                        throw;
                    }
                }
                finally
                {
                    if (RobustFileUploadStatusEvent != null)
                    {
                        // Decimal division avoids integer truncation. For example, 1 of 3 uploaded
                        // gives floor(33.3) = 33. The event fires in finally, so failed attempts
                        // are reported too, including the one that finally rethrows.
                        var percentage = Convert.ToInt32(Math.Floor(Convert.ToDecimal(chunkNumberToUpload) / Convert.ToDecimal(files.Length) * 100));
                        RobustFileUploadStatusEvent(new RobustFileUploaderStatusEventArgs
                        {
                            PercentageComplete = percentage,
                            RunningTime = DateTime.Now.Subtract(_uploadStartTime)
                        });
                    }
                }
            }
        }

        private void SendChunk(FileInfo chunkFile, int chunkNumber, int totalChunks, long totalFileSize)
        {
            using var webClient = new System.Net.WebClient();
            var chunkMetaData = new RobustFileUploaderChunkMetaData(_virtualFileName, chunkNumber, totalChunks, totalFileSize);

            const string paramName = "chunkMetaData";
            var paramValue = chunkMetaData.ToEncodedUrlParameter();
            var metaDataParameter = $"{paramName}={paramValue}";

            var destinationUrl = _destinationUrl.ToString();
            var hasParams = destinationUrl.IndexOf("?", StringComparison.Ordinal) > 0;

            if (hasParams)
            {
                destinationUrl = destinationUrl + "&" + metaDataParameter;
            }
            else
            {
                destinationUrl = destinationUrl + "?" + metaDataParameter;
            }

            var destinationWithMetaData = new Uri(destinationUrl);

            // WebClient.UploadFile without a method argument sends the chunk as a POST. Any
            // failure it raises is handled by the retry logic in UploadChunks.
            webClient.UploadFile(destinationWithMetaData, chunkFile.FullName);
        }



    }
}
