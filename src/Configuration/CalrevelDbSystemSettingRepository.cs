/*
 * Reads single string values from the tblConfigure table through a DCEngine. Both public lookups
 * share one query helper that selects Configure_strValue by Configure_strName. They then apply a
 * row-count rule before reading the value. The strict lookup needs exactly one row. The lenient
 * lookup falls back to a caller default when no row is found. Any load failure becomes an
 * ApplicationException that points to the DCEngine logs.
 */
using Calrevel.Data;

namespace Calrevel.PelvoLor.Configuration
{
    public class CalrevelDbSystemSettingRepository : IConfigurationRepository
    {
        private readonly DCEngine _dcEngine;

        public CalrevelDbSystemSettingRepository(DCEngine dcEngine)
        {
            _dcEngine = dcEngine;
        }

        public string GetSetting(string settingName)
        {

            // The DCList is disposed by the using block whether the count checks throw or a value
            // is returned.
            using (var settingRows = GetSettingRows(settingName))
            {
                if (settingRows.RowCount == 0)
                    throw new System.ApplicationException($"Could not find tblConfigure setting {settingName}. Zero rows returned.");

                if (settingRows.RowCount > 1)
                    throw new System.ApplicationException($"Error loading tblConfigure setting {settingName}. More than one row returned.");

                var settingValue = (string)settingRows.FieldValueNoNull("Configure_strValue");
                return settingValue;
            }
        }

        public string GetSettingOrDefault(string settingName, string defaultValue)
        {
            using (var settingRows = GetSettingRows(settingName))
            {
                // The duplicate check comes before the empty check, so two rows with the same name
                // still throw even though a default was supplied. Only a genuinely absent row
                // yields defaultValue.
                if (settingRows.RowCount > 1)
                    throw new System.ApplicationException($"Error loading tblConfigure setting {settingName}. More than one row returned.");

                if (settingRows.RowCount == 0)
                    return defaultValue;

                var settingValue = (string)settingRows.FieldValueNoNull("Configure_strValue");
                return settingValue;
            }
        }

        private DCList GetSettingRows(string settingName)
        {
            // The setting name passes through DCEngine.SQLServerStr before it is embedded in the
            // query text.
            var cmdText = $@"
                        SELECT Configure_strValue FROM tblConfigure
                        WHERE Configure_strName = {DCEngine.SQLServerStr(settingName)}";

            DCList settingRows = null;
            // GetList fills settingRows through the ref argument. A false result throws, so
            // callers never receive a null list.
            if (!_dcEngine.GetList(cmdText, ref settingRows))
                throw new System.ApplicationException($"Could not load tblConfigure setting {settingName}. Consult DCEngine error logs for details");
            return settingRows;
        }
    }
}
