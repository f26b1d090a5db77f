/*
 * Generalises the appSettings helpers to any config file named relative to the base directory. It
 * adds two integer reads: a strict one that throws and a lenient one that falls back to a default.
 * The file is reopened on every call.
 */
using System;
using System.Configuration;

namespace SyreTia.Utility
{
    public class ConfigSetting
    {
        public static void SetValue(string path, string key, string value)
        {
            // path is relative, for example "net.config", and is appended straight onto
            // BaseDirectory.
            string path2 = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, path);
            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path2 }, ConfigurationUserLevel.None);
            if (configuration.AppSettings.Settings[key] == null)
            {
                configuration.AppSettings.Settings.Add(key, value);
            }
            else
            {
                configuration.AppSettings.Settings[key].Value = value;
            }
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static string GetValue(string path, string key)
        {
            string path2 = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, path);
            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path2 }, ConfigurationUserLevel.None);
            // A missing key gives "". A failure to open the file is not caught here.
            if (configuration.AppSettings.Settings[key] == null)
            {
                return "";
            }
            return configuration.AppSettings.Settings[key].Value;
        }


        public static int GetIntValue(string path, string key)
        {
            int num = 0;
            string value = GetValue(path, key);

            // Both an empty value and a missing key throw, with the file and key in the message.
            // Text that is not numeric makes int.Parse throw a FormatException.
            if (!string.IsNullOrEmpty(value))
            {
                num = int.Parse(value);
            }
            else
            {
                throw new Exception("文件【" + path + "】没有【" + key + "】配置项");
            }
            return num;
        }


        public static int GetIntValueOrDefault(string path, string key, int defaultValue)
        {
            try
            {
                // Any exception from GetIntValue, including a missing file, leaves defaultValue as
                // passed in.
                defaultValue = GetIntValue(path, key);
            }
            catch (Exception ex)
            {
            }
            return defaultValue;
        }
    }
}
