/*
 * Fetches a URI with one HttpWebRequest and streams the response body into a destination file,
 * replacing any existing file. The stored settings object is not read by the download. A status
 * other than OK, or a missing response stream, raises an exception before the destination is
 * touched.
 */
using System;
using System.IO;
using System.Net;

namespace Calrevel.PelvoLor.FileTransfer
{
    public class RobustFileDownloader
    {
        private readonly RobustFileDownloaderSettings _settings;
        private readonly Uri _uri;
        private readonly FileInfo _destinationFile;

        public RobustFileDownloader(Uri uri, FileInfo destinationFile, RobustFileDownloaderSettings settings)
        {
            _settings = settings;
            _uri = uri;

            _destinationFile = destinationFile;
        }

        public void Download()
        {
            var request = (HttpWebRequest)HttpWebRequest.Create(_uri);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                    throw new Exception("File not found at uri");

                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception("Error getting response from uri");


                using (var stream = response.GetResponseStream())
                {
                    if (stream == null)
                        throw new Exception("No data returned from uri");

                    // The old file is deleted only after the response has been checked. A failed
                    // request therefore leaves an existing copy in place.
                    if (_destinationFile.Exists)
                        _destinationFile.Delete();
                    using (var outStream = File.Create(_destinationFile.FullName))
                    {
                        var buffer = new byte[1024];
                        int count;
                        // Copies in 1,024-byte blocks until Read returns 0. The final Write of
                        // zero bytes does nothing.
                        do
                        {
                            count = stream.Read(buffer, 0, buffer.Length);
                            outStream.Write(buffer, 0, count);
                        } while (count > 0);
                    }
                }
            }

            // Refresh updates the cached Exists and Length on the FileInfo so the caller sees the
            // new file.
            _destinationFile.Refresh();
        }
    }
}
