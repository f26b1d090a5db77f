/*
 * Checks that ConfigSetting's int reading falls back to the caller's default only when the key is
 * missing or its value is not a number, and that the plain GetIntValue throws on a missing key.
 * Restoring wraps the body so the config file under the base directory returns to its earlier
 * state, even if an assert fails.
 */
using System;
using System.IO;
using SyreTia.Utility;
using Xunit;

namespace Tests
{
    public class ConfigTests
    {
        // Runs act, then puts the file (relative to the base dir) back as it was: old content, or gone with any folder made.
        static void Restoring(string rel, Action act)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rel), dir = Path.GetDirectoryName(path), made = null;
            // Walks up from the target folder while folders are missing, so made ends as the
            // topmost missing one; for example, if Config exists but Config/Data does not, made is
            // the Data folder.
            for (string d = dir; !Directory.Exists(d); d = Path.GetDirectoryName(d)) made = d;
            string old = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                Directory.CreateDirectory(dir);
                act();
            }
            finally
            {
                // Three cases: a file that existed gets its old text back; folders that were made
                // are deleted from the topmost one down, taking the file with them; otherwise only
                // the new file goes.
                if (old != null) File.WriteAllText(path, old);
                else if (made != null) Directory.Delete(made, true);
                else File.Delete(path);
            }
        }

        [Fact]
        public void DataConfigIntValueFallsBackOnlyWhenMissingOrNotANumber()
        {
            const string file = "\\Config\\Data\\Config.xml";
            Restoring("Config/Data/Config.xml", () =>
            {
                ConfigSetting.SetValue(file, "GetStoreCostTimeInterval", "5");
                ConfigSetting.SetValue(file, "WeChatQrocdeVersion", "v2");
                Assert.Equal(5, ConfigSetting.GetIntValueOrDefault(file, "GetStoreCostTimeInterval", 1));
                // The key exists, but "v2" does not parse as a number, so the default 1 comes
                // back.
                Assert.Equal(1, ConfigSetting.GetIntValueOrDefault(file, "WeChatQrocdeVersion", 1));
                Assert.Equal(120, ConfigSetting.GetIntValueOrDefault(file, "NoSuchKey", 120));
                Assert.Throws<Exception>(() => ConfigSetting.GetIntValue(file, "NoSuchKey"));
            });
        }
    }
}
