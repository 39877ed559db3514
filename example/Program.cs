/*
 * Reads the media library service address from the settings database named by the first argument,
 * and reads the Cinema CDN folders from its ini file; it exits with code 1 when either is absent.
 * Each argument after the second is a file, uploaded in 64 KB chunks through the working folder
 * under a reference made of the media set type and the file's name. A POST of a loading profile
 * naming that type then fetches the metadata, and every listed item is downloaded into the cache
 * folder.
 */
using System;
using System.IO;
using Calrevel.Data;
using Calrevel.PelvoLor;
using Calrevel.PelvoLor.ApiEntities.MediaClient;
using Calrevel.PelvoLor.Configuration;
using Calrevel.PelvoLor.FileTransfer;
using Calrevel.PelvoLor.HttpClient;
using Calrevel.PelvoLor.Utils;

namespace Example
{
    /// <summary>
    /// Uploads files into one media set, lists the set's metadata and downloads its items, as a
    /// caller of the library does. Arguments: connection string, media set type, files.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The tests show GetCdnUri gives null rather than throwing when tblConfigure has no
            // MediaLibraryService row.
            var cdnUri = new CdnSystemSettingConfigurationRepository(new DCEngine(args[0]), CdnInstance.Cinema).GetCdnUri();
            if (cdnUri == null)
            {
                Console.WriteLine("No MediaLibraryService setting in tblConfigure.");
                return 1;
            }
            Console.WriteLine("Media library service: " + cdnUri);

            var folders = new CdnIniConfigurationRepository(CdnInstance.Cinema);
            if (!folders.IsInstalled())
            {
                Console.WriteLine("The Cinema CDN is not installed here: see Cinema_CDN.ini in CALREVEL_CONFIG_PATH.");
                return 1;
            }
            var cache = folders.GetCdnCacheDirectory();
            var working = folders.GetCdnWorkingDirectory();
            Console.WriteLine("Cache folder: " + cache.FullName);
            Console.WriteLine("Working folder: " + working.FullName);
            Console.WriteLine("Uploads folder: " + folders.GetCdnUploadsDirectory().FullName);

            var urls = new UrlConstructor(cdnUri);
            var mediaSetType = args[1];
            for (var i = 2; i < args.Length; i++)
            {
                var file = new FileInfo(args[i]);
                // The reference is the set type, an underscore and the name without extension:
                // type Movies and poster.jpg give Movies_poster, the form whose part before the
                // first '_' the metadata call groups by.
                var uploader = new RobustFileUploader(file, urls.CreateDataPutUrl(mediaSetType + "_" + Path.GetFileNameWithoutExtension(file.Name)),
                    new RobustFileUploaderSettings { ChunkSizeInBytes = 64 * 1024, WorkingFolder = working, RetryTimeoutInSeconds = 30 });
                uploader.RobustFileUploadStatusEvent += status => Console.WriteLine("Uploading {0}: {1}%", file.Name, status.PercentageComplete);
                uploader.Upload();
            }

            // The collection initializer adds to the profile's existing list, so the request asks
            // only for sets of this one type.
            var profile = new CdnLoadingProfile { MediaSetTypesToLoad = { mediaSetType } };
            var metaData = new JsonWebClient().MakeServiceRequest<CdnMediaMetaDataSet>(urls.CreateMediaClientMetaDataUrl().ToString(), profile, "POST");
            var migrator = new LegacyEnumValueMigrator<CdnMediaType>();
            foreach (var set in metaData.MediaSets)
            {
                // GetFromName accepts current or legacy names, trimmed and case-insensitive, and
                // gives null for unknown ones, which formats as empty text.
                Console.WriteLine("Media set {0} ({1}): {2} items", set.Code, migrator.GetFromName(set.MediaSetType), set.Items.Length);
                foreach (var item in set.Items)
                {
                    // Items land in the cache as Hopk plus Extension, e.g. Movies_poster.jpg, so a
                    // later run overwrites the same file.
                    var destination = new FileInfo(Path.Combine(cache.FullName, item.Hopk + item.Extension));
                    new RobustFileDownloader(urls.CreateDataGetUrl(item.Hopk), destination, new RobustFileDownloaderSettings { WorkingFolder = working }).Download();
                    Console.WriteLine("Downloaded {0} ({1} bytes)", destination.FullName, destination.Length);
                }
            }
            return 0;
        }
    }
}
