/*
 * Runs uploads, downloads and the metadata call end to end against an in-process
 * MediaLibraryService that listens on a free loopback port. Each test instance starts its own
 * service, storing under its own temporary folder, and Dispose closes the listener before deleting
 * that folder. Uploads use 1 KB chunks and a one-second retry timeout, so failing cases end
 * quickly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Calrevel.PelvoLor.ApiEntities.MediaClient;
using Calrevel.PelvoLor.FileTransfer;
using Calrevel.PelvoLor.HttpClient;
using Calrevel.PelvoLor.Stubs;
using Xunit;

namespace Calrevel.PelvoLor.Tests
{
    public class FileTransferTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pelvolor-" + Guid.NewGuid().ToString("N"));
        private readonly UrlConstructor _urls;
        private readonly MediaLibraryService _service;

        public FileTransferTests()
        {
            Directory.CreateDirectory(_folder);
            // FreePort has the OS pick an unused port by binding port 0, then releases it so the
            // service can claim it.
            var baseUrl = "http://127.0.0.1:" + FreePort() + "/";
            _service = new MediaLibraryService(baseUrl, Path.Combine(_folder, "store"));
            _urls = new UrlConstructor(baseUrl);
        }

        public void Dispose()
        {
            // Closing the listener makes GetContext throw, which ends the background Serve loop
            // before the store folder is deleted.
            _service.Dispose();
            Directory.Delete(_folder, true);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private RobustFileUploader Uploader(string fileName, byte[] content, Uri destination)
        {
            var source = new FileInfo(Path.Combine(_folder, fileName));
            // Null content leaves the source file absent, which the failure test relies on.
            if (content != null)
                File.WriteAllBytes(source.FullName, content);
            return new RobustFileUploader(source, destination, new RobustFileUploaderSettings
            {
                ChunkSizeInBytes = 1024,
                WorkingFolder = Directory.CreateDirectory(Path.Combine(_folder, "working")),
                RetryTimeoutInSeconds = 1
            });
        }

        [Fact]
        public void UploadedFileDownloadsBackByteForByte()
        {
            // 11 × 1024 + 500 = 11764 bytes split into 12 chunks of 1024 bytes, the last holding
            // 500, so 12 progress events are expected. The bytes vary with position, so chunks
            // joined out of order would fail the comparison.
            var content = Enumerable.Range(0, 11 * 1024 + 500).Select(i => (byte)(i * 7 / 1024 + i)).ToArray();
            var uploader = Uploader("poster.jpg", content, _urls.CreateDataPutUrl("Movies_poster"));
            var progress = new List<int>();
            uploader.RobustFileUploadStatusEvent += e => progress.Add(e.PercentageComplete);

            uploader.Upload();
            var downloaded = new FileInfo(Path.Combine(_folder, "downloaded.jpg"));
            // The service writes Movies_poster.jpg only once all chunks have arrived, joined in
            // chunk-number order; GET finds the file by its name without extension.
            new RobustFileDownloader(_urls.CreateDataGetUrl("Movies_poster"), downloaded, new RobustFileDownloaderSettings()).Download();

            Assert.Equal(12, progress.Count);
            Assert.Equal(100, progress.Last());
            Assert.Equal(content, File.ReadAllBytes(downloaded.FullName));
            Assert.Equal(content.Length, downloaded.Length);
            // A successful upload must leave nothing behind in the working folder.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(_folder, "working")));
        }

        [Fact]
        public void MetaDataRequestListsUploadedFilesOfTheProfilesSets()
        {
            // The service groups stored files by the text before the first '_', so this file
            // becomes set Movies with item code "trailer", Hopk "Movies_trailer" and extension
            // ".mp4".
            Uploader("trailer.mp4", new byte[] { 1, 2, 3 }, _urls.CreateDataPutUrl("Movies_trailer")).Upload();
            var client = new JsonWebClient();

            var profile = new CdnLoadingProfile { MediaSetTypesToLoad = { "Movies" } };
            var set = Assert.Single(client.MakeServiceRequest<CdnMediaMetaDataSet>(_urls.CreateMediaClientMetaDataUrl().ToString(), profile, "POST").MediaSets);
            Assert.Equal("Movies", set.MediaSetType);
            var item = Assert.Single(set.Items);
            Assert.Equal(("trailer", "Movies_trailer", ".mp4"), (item.Code, item.Hopk, item.Extension));

            // With the profile naming only Cinemas, Movies is filtered out; an empty type list
            // would return every set.
            profile.MediaSetTypesToLoad[0] = "Cinemas";
            Assert.Empty(client.MakeServiceRequest<CdnMediaMetaDataSet>(_urls.CreateMediaClientMetaDataUrl().ToString(), profile, "POST").MediaSets);
        }

        [Fact]
        public void TransfersFailWithoutSourceServiceOrStoredFile()
        {
            // A source file that doesn't exist fails with InvalidDataException before anything is
            // sent.
            Assert.Throws<InvalidDataException>(() => Uploader("missing.jpg", null, _urls.CreateDataPutUrl("Movies_missing")).Upload());

            // The port has just been released with nothing listening on it, so each attempt is
            // refused and the upload ends in WebException once retries run out.
            var silentService = new UrlConstructor("http://127.0.0.1:" + FreePort());
            Assert.Throws<WebException>(() => Uploader("poster.jpg", new byte[] { 1 }, silentService.CreateDataPutUrl("Movies_poster")).Upload());

            var local = new FileInfo(Path.Combine(_folder, "local.jpg"));
            File.WriteAllText(local.FullName, "kept");
            // The service answers 404 for an unknown reference; the download throws and leaves the
            // existing local file unchanged.
            Assert.Throws<WebException>(() => new RobustFileDownloader(_urls.CreateDataGetUrl("Movies_unknown"), local, new RobustFileDownloaderSettings()).Download());
            Assert.Equal("kept", File.ReadAllText(local.FullName));
        }

        [Fact]
        public void ChunkMetaDataRoundTripsAndChecksItsBounds()
        {
            // 5000000000 is beyond the range of int, so this round trip through the encoded URL
            // parameter checks that the file size survives as a long.
            var parsed = new RobustFileUploaderChunkMetaData(new RobustFileUploaderChunkMetaData("a.jpg", 2, 3, 5000000000).ToEncodedUrlParameter());
            Assert.Equal(("a.jpg", 2, 3, 5000000000L), (parsed.VirtualFileName, parsed.ChunkNumber, parsed.ChunksTotal, parsed.FileSizeInBytes));
            Assert.True(parsed.IsValid);

            // Valid means a non-empty name, 1 ≤ chunk number ≤ total and a size of at least zero;
            // the service rejects a chunk outside these bounds with 400.
            Assert.True(new RobustFileUploaderChunkMetaData("a.jpg", 3, 3, 0).IsValid);
            Assert.False(new RobustFileUploaderChunkMetaData("", 1, 1, 0).IsValid);
            Assert.False(new RobustFileUploaderChunkMetaData("a.jpg", 0, 1, 0).IsValid);
            Assert.False(new RobustFileUploaderChunkMetaData("a.jpg", 2, 1, 0).IsValid);
            Assert.False(new RobustFileUploaderChunkMetaData("a.jpg", 1, 1, -1).IsValid);
        }
    }
}
