/*
 * Applies the same add-or-update and read logic for appSettings to a separate function.config in
 * the base directory, opened as a mapped exe configuration on every call.
 */
using System;
using System.Configuration;

namespace SyreTia.Utility
{
    public class AppFunctionConfigSetting
    {
        public static void SetValue(string key, string value)
        {
            // Plain concatenation, so the file sits directly inside the base directory, which
            // normally ends with a separator.
            string path = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, "function.config");
            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            if (configuration.AppSettings.Settings[key] == null)
            {
                configuration.AppSettings.Settings.Add(key, value);
            }
            else
            {
                configuration.AppSettings.Settings[key].Value = value;
            }
            configuration.Save(ConfigurationSaveMode.Modified);
            // Refreshes the process-wide appSettings cache. GetValue below reopens the mapped file
            // itself and reads what was saved.
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static string GetValue(string key)
        {
            string path = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, "function.config");
            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            // There is no try/catch here, unlike AppConfigSetting.GetValue, so errors opening or
            // reading the file reach the caller.
            if (configuration.AppSettings.Settings[key] == null)
            {
                return "";
            }
            return configuration.AppSettings.Settings[key].Value;
        }
    }
}
