/*
 * Reads and writes appSettings entries in the running executable's own .config file, which it
 * locates through the Windows Forms executable path. Every call reopens the file.
 */
using System;
using System.Configuration;

namespace SyreTia.Utility
{
    /// <summary>
    /// App.config的key value帮助类
    /// </summary>
    public class AppConfigSetting
    {
        public static void SetValue(string key, string value)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(System.Windows.Forms.Application.ExecutablePath);
            // A missing key is added; an existing key has its value overwritten.
            if (configuration.AppSettings.Settings[key] == null)
            {
                configuration.AppSettings.Settings.Add(key, value);
            }
            else
            {
                configuration.AppSettings.Settings[key].Value = value;
            }
            // Saves only changed settings. RefreshSection then drops the cached appSettings
            // section, so later ConfigurationManager.AppSettings reads see the new value.
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static string GetValue(string key)
        {
            try
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(System.Windows.Forms.Application.ExecutablePath);
                // A missing key and any failure opening the file both give "", so callers cannot
                // tell these apart from an empty value.
                if (configuration.AppSettings.Settings[key] == null)
                {
                    return "";
                }
                return configuration.AppSettings.Settings[key].Value;
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }
}
