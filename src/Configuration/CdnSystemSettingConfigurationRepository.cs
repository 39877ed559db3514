/*
 * Reads CDN service addresses from the system settings table through
 * CalrevelDbSystemSettingRepository. A missing or empty setting gives null instead of an
 * exception. A duplicate row still throws, and a malformed value makes the Uri constructor throw.
 */
using System;
using Calrevel.Data;

namespace Calrevel.PelvoLor.Configuration
{
    public class CdnSystemSettingConfigurationRepository
    {
        private readonly CalrevelDbSystemSettingRepository _dbSystemSettingRepository;
        private readonly CdnInstance _cdnInstance;

        public CdnSystemSettingConfigurationRepository(DCEngine dcEngine, CdnInstance cdnInstance)
        {
            _cdnInstance = cdnInstance;
            _dbSystemSettingRepository = new CalrevelDbSystemSettingRepository(dcEngine);
        }

        public Uri GetCdnUri()
        {
            // Reads the "MediaLibraryService" row. A null default means a missing row and an empty
            // value both return null.
            var cdnUrl = _dbSystemSettingRepository.GetSettingOrDefault("MediaLibraryService", null);
            if (string.IsNullOrEmpty(cdnUrl))
                return null;
            return new Uri(cdnUrl);
        }

        public Uri GetMasterCdnUri()
        {
            // The master address applies only to the Cinema instance. Every other instance gets
            // null without querying the table.
            if (_cdnInstance != CdnInstance.Cinema)
                return null;

            var masterCdnUrl = _dbSystemSettingRepository.GetSettingOrDefault("MasterMediaLibraryService", null);
            if (string.IsNullOrEmpty(masterCdnUrl))
                return null;
            return new Uri(masterCdnUrl);
        }
    }
}
