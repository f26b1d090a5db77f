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
            for (string d = dir; !Directory.Exists(d); d = Path.GetDirectoryName(d)) made = d;
            string old = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                Directory.CreateDirectory(dir);
                act();
            }
            finally
            {
                if (old != null) File.WriteAllText(path, old);
                else if (made != null) Directory.Delete(made, true);
                else File.Delete(path);
            }
        }

        [Fact]
        public void ExeConfigKeyIsAddedThenUpdated()
        {
            Restoring("xunit.console.exe.config", () =>
            {
                AppConfigSetting.SetValue("storeID", "S1");
                AppConfigSetting.SetValue("storeID", "S2");
                Assert.Equal("S2", AppConfigSetting.GetValue("storeID"));
                Assert.Equal("", AppConfigSetting.GetValue("noSuchKey"));
            });
        }

        [Fact]
        public void NetAndFunctionConfigKeepTheirOwnKeys()
        {
            Restoring("net.config", () => Restoring("function.config", () =>
            {
                AppNetConfigSetting.SetValue("QrcodeServie", "http://127.0.0.1:1/");
                AppFunctionConfigSetting.SetValue("IsTopmost", "0");
                Assert.Equal("http://127.0.0.1:1/", AppNetConfigSetting.GetValue("QrcodeServie"));
                Assert.Equal("0", AppFunctionConfigSetting.GetValue("IsTopmost"));
                Assert.Equal("", AppNetConfigSetting.GetValue("IsTopmost"));
                Assert.Equal("", AppFunctionConfigSetting.GetValue("QrcodeServie"));
            }));
        }

        [Fact]
        public void DataConfigIntValueFallsBackOnlyWhenMissingOrNotANumber()
        {
            const string file = "\\Config\\Data\\Config.xml";
            Restoring("Config/Data/Config.xml", () =>
            {
                ConfigSetting.SetValue(file, "GetStoreCostTimeInterval", "5");
                ConfigSetting.SetValue(file, "WeChatQrocdeVersion", "v2");
                Assert.Equal("v2", ConfigSetting.GetValue(file, "WeChatQrocdeVersion"));
                Assert.Equal(5, ConfigSetting.GetIntValueOrDefault(file, "GetStoreCostTimeInterval", 1));
                Assert.Equal(1, ConfigSetting.GetIntValueOrDefault(file, "WeChatQrocdeVersion", 1));
                Assert.Equal(120, ConfigSetting.GetIntValueOrDefault(file, "NoSuchKey", 120));
                Assert.Throws<Exception>(() => ConfigSetting.GetIntValue(file, "NoSuchKey"));
            });
        }
    }
}
