/*
 * Internal contract for reading named string settings, with or without a fallback default.
 */
namespace Calrevel.PelvoLor.Configuration {
    internal interface IConfigurationRepository
    {
        string GetSetting(string settingName);
        string GetSettingOrDefault(string settingName, string defaultValue);
    }
}
