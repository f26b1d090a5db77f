/*
 * Checks that PelveNo.WriteLog puts a debug line, with its exception text, into today's Debug file
 * under the current month's folder in pclog, and that LogMananger.ClearHistoryLogFile removes an
 * old month folder and an old top-level log while keeping today's file.
 */
using System;
using System.IO;
using SyreTia.Log;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        static readonly string LogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pclog");

        [Fact]
        public void WrittenLineLandsInMonthFolderAndOldLogsArePurged()
        {
            // These three flags record what existed beforehand, so the finally block deletes only
            // the outermost thing the test created: the whole log folder, else just the month
            // folder, else just today's file.
            bool hadLogDir = Directory.Exists(LogDir);
            string month = Path.Combine(LogDir, DateTime.Now.ToString("yyyy-MM"));
            bool hadMonth = Directory.Exists(month);
            string file = Path.Combine(month, "Debug" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            bool hadFile = File.Exists(file);
            string oldDir = Path.Combine(LogDir, "2000-01"), oldFile = Path.Combine(LogDir, "20000101.log");
            try
            {
                string marker = Guid.NewGuid().ToString();
                // The file is read straight after this call, so the test expects the line to be on
                // disk when WriteLog returns.
                PelveNo.Instance.WriteLog(marker, new Exception("boom"), PelveNoTypeEnum.Debug);
                string text = File.ReadAllText(file);
                Assert.Contains(marker, text);
                Assert.Contains("boom", text);

                Directory.CreateDirectory(oldDir);
                File.WriteAllText(Path.Combine(oldDir, "LogInfo2000-01-01.log"), "old");
                File.WriteAllText(oldFile, "old");
                LogMananger.ClearHistoryLogFile();
                Assert.False(Directory.Exists(oldDir));
                Assert.False(File.Exists(oldFile));
                Assert.True(File.Exists(file));
            }
            finally
            {
                if (Directory.Exists(oldDir)) Directory.Delete(oldDir, true);
                if (File.Exists(oldFile)) File.Delete(oldFile);
                if (!hadLogDir) Directory.Delete(LogDir, true);
                else if (!hadMonth) Directory.Delete(month, true);
                else if (!hadFile) File.Delete(file);
            }
        }
    }
}
