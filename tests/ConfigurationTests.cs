/*
 * Checks both configuration sources against real files. One source is a Cinema_CDN.ini file in a
 * fresh temporary folder that CALREVEL_CONFIG_PATH is pointed at. The other is a SQLite
 * tblConfigure table built from a script beside the test assembly. Each test instance creates its
 * own folder in the constructor and deletes it, with everything in it, in Dispose.
 */
using System;
using System.IO;
using Calrevel.Data;
using Calrevel.PelvoLor.Configuration;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Calrevel.PelvoLor.Tests
{
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form gives each instance a folder of its own, so ini and database files
        /// never carry over between tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pelvolor-" + Guid.NewGuid().ToString("N"));

        public ConfigurationTests()
        {
            Directory.CreateDirectory(_folder);
            // The variable is process-wide, and Config builds every ini path from it, so all ini
            // reads and writes go to this folder.
            Environment.SetEnvironmentVariable("CALREVEL_CONFIG_PATH", _folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string WriteIni(string physicalDirectory)
        {
            var ini = Path.Combine(_folder, "Cinema_CDN.ini");
            // Only [UPDATER] PhysicalDirectory is written, which is the web folder every CDN
            // folder is derived from; the file uses "\n" endings.
            File.WriteAllText(ini, "[UPDATER]\nPhysicalDirectory=" + physicalDirectory + "\n");
            return ini;
        }

        [Fact]
        public void IniRepositoryFindsTheCdnFolders()
        {
            var web = Directory.CreateDirectory(Path.Combine(_folder, "web")).FullName;
            var ini = WriteIni(web);
            var repository = new CdnIniConfigurationRepository(CdnInstance.Cinema);

            Assert.True(repository.IsInstalled());
            var cache = repository.GetCdnCacheDirectory();
            Assert.Equal(Path.Combine(web, "MediaCache"), cache.FullName);
            Assert.True(cache.Exists);
            // Asking for the cache folder creates MediaCache and writes its path back under
            // [General]; "\r" is stripped because the rewritten file may use "\r\n" endings.
            Assert.Contains("[General]\nMediaClientCachePath=" + cache.FullName, File.ReadAllText(ini).Replace("\r", ""));
            // Working is _working inside the cache, while uploads is MediaUploads beside the cache
            // in the web folder.
            Assert.Equal(Path.Combine(cache.FullName, "_working"), repository.GetCdnWorkingDirectory().FullName);
            Assert.Equal(Path.Combine(web, "MediaUploads"), repository.GetCdnUploadsDirectory().FullName);
        }

        [Fact]
        public void IniRepositoryIsNotInstalledWithoutIniOrWebFolder()
        {
            // The first case has no ini file at all; the second has an ini whose PhysicalDirectory
            // names a folder that doesn't exist, and both count as not installed.
            Assert.False(new CdnIniConfigurationRepository(CdnInstance.Cinema).IsInstalled());

            WriteIni(Path.Combine(_folder, "missing"));
            Assert.False(new CdnIniConfigurationRepository(CdnInstance.Cinema).IsInstalled());
        }

        private DCEngine CreateSettings(params string[] nameValuePairs)
        {
            var connectionString = "Data Source=" + Path.Combine(_folder, "settings.db");
            using (var connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                // The schema script comes from the Configuration folder in the test output; values
                // are then inserted as parameters, so quotes in them need no escaping.
                new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", "tblConfigure.sql")), connection).ExecuteNonQuery();
                // Arguments are taken two at a time as name then value; an odd count would read
                // past the array's end.
                for (var i = 0; i < nameValuePairs.Length; i += 2)
                {
                    var insert = new SqliteCommand("INSERT INTO tblConfigure VALUES (@name, @value)", connection);
                    insert.Parameters.AddWithValue("@name", nameValuePairs[i]);
                    insert.Parameters.AddWithValue("@value", nameValuePairs[i + 1]);
                    insert.ExecuteNonQuery();
                }
            }
            return new DCEngine(connectionString);
        }

        [Fact]
        public void SettingsRepositoryReadsServiceAddresses()
        {
            var engine = CreateSettings("MediaLibraryService", "http://cdn.test/", "MasterMediaLibraryService", "http://master.test/");

            Assert.Equal(new Uri("http://cdn.test/"), new CdnSystemSettingConfigurationRepository(engine, CdnInstance.Cinema).GetCdnUri());
            Assert.Equal(new Uri("http://master.test/"), new CdnSystemSettingConfigurationRepository(engine, CdnInstance.Cinema).GetMasterCdnUri());
            // The same rows give HeadOffice no master address even though
            // MasterMediaLibraryService exists, so the setting read depends on the instance.
            Assert.Null(new CdnSystemSettingConfigurationRepository(engine, CdnInstance.HeadOffice).GetMasterCdnUri());
        }

        [Fact]
        public void SettingsRepositoryNeedsExactlyOneRow()
        {
            // "Twice" is stored in two rows; "It's" checks that a name containing a single quote
            // still finds its row.
            var engine = CreateSettings("Twice", "a", "Twice", "b", "It's", "quoted");
            var settings = new CalrevelDbSystemSettingRepository(engine);

            // The table has no MediaLibraryService row, so the address is null rather than an
            // exception.
            Assert.Null(new CdnSystemSettingConfigurationRepository(engine, CdnInstance.Cinema).GetCdnUri());
            Assert.Equal("fallback", settings.GetSettingOrDefault("Missing", "fallback"));
            Assert.Equal("quoted", settings.GetSetting("It's"));
            Assert.Contains("Zero rows", Assert.Throws<ApplicationException>(() => settings.GetSetting("Missing")).Message);
            Assert.Contains("More than one row", Assert.Throws<ApplicationException>(() => settings.GetSetting("Twice")).Message);
            // The default covers only a missing row: duplicates still throw through
            // GetSettingOrDefault.
            Assert.Contains("More than one row", Assert.Throws<ApplicationException>(() => settings.GetSettingOrDefault("Twice", "x")).Message);
            // A data source naming a folder makes DCEngine.GetList log the error and return false,
            // which the repository reports as "Could not load".
            Assert.Contains("Could not load", Assert.Throws<ApplicationException>(() => new CalrevelDbSystemSettingRepository(new DCEngine("Data Source=" + _folder)).GetSetting("Missing")).Message);
        }
    }
}
