/*
 * Resolves the folders a CDN instance uses, starting from that instance's "<instance>_CDN.ini"
 * file in the configuration path. Every folder except the uploads folder depends on
 * UPDATER/PhysicalDirectory, which must name an existing directory. The cache folder comes from
 * General/MediaClientCachePath. When that value is empty, a default is chosen and written back.
 * The working folder is "_working" inside the cache folder. The uploads folder comes from
 * General/MediaClientUploadPath or falls back to "MediaUploads" under the web directory. An
 * optional path mapper rewrites configured paths before use. The cache and uploads getters, along
 * with GetCdnWorkingDirectory, create any folder that does not yet exist.
 */
using System;
using System.IO;
using Calrevel.Common;

namespace Calrevel.PelvoLor.Configuration
{
    public class CdnIniConfigurationRepository
    {
        private readonly FileInfo _configurationIniFile;
        private readonly ICdnPathMapper _pathMapper;
        private readonly CdnInstance _instance;

        public CdnIniConfigurationRepository(CdnInstance cdnInstanceCode, ICdnPathMapper pathMapper = null)
        {
            _instance = cdnInstanceCode;
            _pathMapper = pathMapper;
            // The file name is built from the enum name, so CdnInstance.Cinema reads
            // "Cinema_CDN.ini".
            _configurationIniFile = new FileInfo(Path.Combine(Config.GetCalrevelConfigPath(), string.Format("{0}_CDN.ini", cdnInstanceCode)));
        }


        /// <summary>
        /// Reports true only when the ini file exists and its PhysicalDirectory setting names an
        /// existing folder. Any exception from that check is turned into false.
        /// </summary>
        public bool IsInstalled()
        {
            if (!File.Exists(_configurationIniFile.FullName))
                return false;

            try
            {
                GetCdnWebDirectory();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public DirectoryInfo GetCdnCacheDirectory()
        {
            // Resolving the setting calls GetCdnWebDirectory first, so this throws when
            // PhysicalDirectory is missing or invalid, even if a cache path is configured.
            var cdnCacheDirectory = GetCdnCacheDirectorySetting();

            // Mapping happens after a default may have been chosen, so the "~/mediacache" default
            // for Connect is also passed through the mapper when one is given.
            if (_pathMapper != null)
                cdnCacheDirectory = _pathMapper.MapPath(cdnCacheDirectory);

            if (!Directory.Exists(cdnCacheDirectory))
                Directory.CreateDirectory(cdnCacheDirectory);


            var cdnCacheDirectoryInfo = new DirectoryInfo(cdnCacheDirectory);

            return cdnCacheDirectoryInfo;
        }

        private string GetCdnCacheDirectorySetting()
        {
            var cdnWebDirectory = GetCdnWebDirectory();
            var cdnCacheDirectory = Config.GetIniSetting(null, "General", "MediaClientCachePath", string.Empty, _configurationIniFile.FullName);
            // An empty value selects a default by instance. For example, a Cinema instance with
            // web folder D:\Web gets D:\Web\MediaCache, while Connect gets "~/mediacache".
            if (string.IsNullOrEmpty(cdnCacheDirectory))
            {
                if (_instance != CdnInstance.Connect)
                {

                    cdnCacheDirectory = Path.Combine(cdnWebDirectory.FullName, "MediaCache");
                }
                else
                {
                    cdnCacheDirectory = "~/mediacache";
                }
                // The default is stored through Config.SetIniSetting under the "<instance>_CDN"
                // name, e.g. "Connect_CDN".
                var iniSection = _instance + "_CDN";
                Config.SetIniSetting(iniSection, "General", "MediaClientCachePath", cdnCacheDirectory);
            }

            return cdnCacheDirectory;

        }

        public DirectoryInfo GetCdnWorkingDirectory()
        {
            var cdnCacheDirectory = GetCdnCacheDirectory();
            var cdnWorkingDirectory = Path.Combine(cdnCacheDirectory.FullName, "_working");
            if (!Directory.Exists(cdnWorkingDirectory))
                Directory.CreateDirectory(cdnWorkingDirectory);
            return new DirectoryInfo(cdnWorkingDirectory);
        }

        public DirectoryInfo GetCdnUploadsDirectory()
        {
            var mediaClientUploadPath = Config.GetIniSetting(null, "General", "MediaClientUploadPath", null,
                _configurationIniFile.FullName);

            // The mapper runs only on a non-empty configured value. If mapping throws, the value
            // is cleared so the default below is used instead.
            if (!string.IsNullOrEmpty(mediaClientUploadPath) && _pathMapper != null)
            {
                try
                {
                    mediaClientUploadPath = _pathMapper.MapPath(mediaClientUploadPath);
                }
                catch (Exception)
                {
                    mediaClientUploadPath = null;
                }
            }

            // Unlike the cache path, this default is not written back to the ini file.
            if (string.IsNullOrEmpty(mediaClientUploadPath))
            {
                //Default to the MediaUploads folder under the CDN Web folder. 
                var cdnWebDirectory = GetCdnWebDirectory();
                mediaClientUploadPath = Path.Combine(cdnWebDirectory.FullName, "MediaUploads");
            }

            if (!Directory.Exists(mediaClientUploadPath))
                Directory.CreateDirectory(mediaClientUploadPath);

            var cdnUploadDirectory = new DirectoryInfo(mediaClientUploadPath);
            return cdnUploadDirectory;
        }


        /// <summary>
        /// Used by IsInstalled, the cache-path default, and the uploads default. It throws a plain
        /// Exception when the key is empty or the folder does not exist.
        /// </summary>
        private DirectoryInfo GetCdnWebDirectory()
        {
            var physicalDirectory = Config.GetIniSetting(null, "UPDATER", "PhysicalDirectory", null,
                _configurationIniFile.FullName);


            if (string.IsNullOrEmpty(physicalDirectory))
            {
                throw new Exception("Unable to find PhysicalDirectory in ini file " + _configurationIniFile.FullName);
            }

            var physicalDirectoryInfo = new DirectoryInfo(physicalDirectory);

            if (!physicalDirectoryInfo.Exists)
            {
                throw new Exception("No physical folder matches PhysicalDirectory configured at " + physicalDirectory);
            }

            return physicalDirectoryInfo;
        }
    }
}
