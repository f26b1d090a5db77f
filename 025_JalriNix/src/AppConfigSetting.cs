/*
 * Reads and writes appSettings values in three configuration files: the executable's own config,
 * and function.config and net.config in the application base directory. Every call opens the file
 * afresh, so nothing is cached between calls. Setters add a missing key or overwrite an existing
 * one, then save and refresh the appSettings section. Getters return an empty string for a missing
 * key, so callers cannot tell a missing key from an empty value.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace JalriNix
{
    class AppConfigSetting
    {
        public static void SetValue(string key, string value)
        {
            // Opened from Application.ExecutablePath, so the file used is the config of the
            // running executable.
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);

            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            // Modified mode writes back only the settings that changed.
            config.Save(System.Configuration.ConfigurationSaveMode.Modified);
            // Refreshing makes ConfigurationManager.AppSettings reread the section instead of
            // returning its cached copy.
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }

        public static string GetValue(string key)
        {
            var config = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
            if (config.AppSettings.Settings[key] == null) return "";
            return config.AppSettings.Settings[key].Value;
        }

        public static T GetValue<T>(string key, T defaultValue)
        {
            string value = GetValue(key);
            if (string.IsNullOrEmpty(value)) return defaultValue;
            try { return (T)Convert.ChangeType(value, typeof(T)); }
            catch (Exception) { return defaultValue; }
        }
    }

    class AppFunctionConfigSetting
    {
        public static void SetValue(string key, string value)
        {
            // Mapping the file name lets the standard configuration API read a file that is not
            // the executable's own config.
            string configPath = string.Format("{0}{1}", System.AppDomain.CurrentDomain.BaseDirectory, "function.config");
            ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
            configMap.ExeConfigFilename = configPath;
            System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            config.Save(System.Configuration.ConfigurationSaveMode.Modified);
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }

        public static string GetValue(string key)
        {
            string configPath = string.Format("{0}{1}", System.AppDomain.CurrentDomain.BaseDirectory, "function.config");
            ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
            configMap.ExeConfigFilename = configPath;
            System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null) return "";
            return config.AppSettings.Settings[key].Value;
        }
    }

    /// <summary>
    /// This class is public, unlike the other two. It targets net.config, which holds service
    /// addresses such as RecipeWsService and QrcodeServie.
    /// </summary>
    public class AppNetConfigSetting
    {
        public static void SetValue(string key, string value)
        {
            string configPath = string.Format("{0}{1}", System.AppDomain.CurrentDomain.BaseDirectory, "net.config");
            ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
            configMap.ExeConfigFilename = configPath;
            System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            config.Save(System.Configuration.ConfigurationSaveMode.Modified);
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }

        public static string GetValue(string key)
        {
            // Because the file is reopened here on every call, a value saved by SetValue is seen
            // by the next read without restarting the application.
            string configPath = string.Format("{0}{1}", System.AppDomain.CurrentDomain.BaseDirectory, "net.config");
            ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
            configMap.ExeConfigFilename = configPath;
            System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null) return "";
            return config.AppSettings.Settings[key].Value;
        }
    }
}
