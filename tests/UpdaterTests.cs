/*
 * Runs the updater's steps against a fresh temporary folder for each test. The constructor creates
 * that folder with an Update subfolder and an old JalriNix.exe and points ConfigHelper's static
 * folder at it; Dispose restores the previous folder and deletes everything. The tests cover the
 * signed version request, a resumed download, backup then unzip then version write, rollback after
 * a broken archive, and the busy flag passed between two ProcessImp instances.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using LORVETRO.DALDADEX.Utility;
using Tests.TestSupport;
using Updater;
using Xunit;
using Version = Updater.Entity.Trade.APPMWebService.Version;

namespace Tests
{
    /// <summary>
    /// The updater's job (008) through its own classes, in the order MainWindow runs them, on a temporary
    /// program folder (ConfigHelper and FileOperator read their folder from a field set here).
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// Reached through reflection because the field is private; being static, it is shared by
        /// every ConfigHelper call in the process.
        /// </summary>
        private static readonly FieldInfo ConfigDir =
            typeof(ConfigHelper).GetField("baseDirectory", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Captured by the field initializer before the constructor body overwrites the field, so
        /// Dispose can put the old value back.
        /// </summary>
        private readonly object savedConfigDir = ConfigDir.GetValue(null);
        /// <summary>
        /// Ends with a slash so the paths below can be built by plain concatenation.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N")) + "/";

        public UpdaterTests()
        {
            Directory.CreateDirectory(dir + "Update");
            ConfigDir.SetValue(null, dir);
            File.WriteAllText(dir + "JalriNix.exe", "old");
        }

        public void Dispose()
        {
            ConfigDir.SetValue(null, savedConfigDir);
            Directory.Delete(dir, true);
        }

        private void WriteUpdateConfig(string updateUrl) =>
            File.WriteAllText(dir + "UpdateConfig.xml", "<UpdateConfig><CurrentVersion>1.0.0.0</CurrentVersion>" +
                "<CheckInterval>3600</CheckInterval><UpdateUrl>" + updateUrl + "</UpdateUrl><softType>1</softType></UpdateConfig>");

        private FileOperator FileOperatorOnDir()
        {
            var files = new FileOperator();
            // FileOperator keeps its folder in its own instance field, apart from ConfigHelper's
            // static one.
            typeof(FileOperator).GetField("baseDirectory", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(files, dir);
            return files;
        }

        private static byte[] Zip(params (string name, string text)[] entries)
        {
            var stream = new MemoryStream();
            // Disposing the ZipOutputStream finishes the archive, and MemoryStream.ToArray still
            // works after the stream is closed.
            using (var zip = new ZipOutputStream(stream))
            {
                foreach (var (name, text) in entries)
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    zip.Write(data, 0, data.Length);
                }
            }
            return stream.ToArray();
        }

        [Fact]
        public void VersionRequestIsASignedPostToUpdateUrlAndItsAnswerIsParsed()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(
                "{\"msg\":\"\",\"resultCode\":\"0\",\"resultObject\":{\"version\":\"1.0.0.2\",\"compatibleVersion\":\"1.0.0.0\",\"fileUrl\":\"http://files/app.zip\"}}")))
            {
                WriteUpdateConfig(server.Url + "phar!getClientVersion.ft");
                string updateUrl = ConfigHelper.GetXmlConfig("UpdateConfig.xml", "UpdateUrl");
                Version version = null;
                string error = null;

                // The arguments are the update URL, type 7, store id 42 and doc1; the body checked
                // below shows type and storeId as JSON numbers.
                int code = new APPMWebService().GetLatestVersion(updateUrl, "7", 42, "doc1", ref version, ref error);

                Assert.Equal(0, code);
                Assert.Equal("1.0.0.2", version.version);
                Assert.Equal("http://files/app.zip", version.fileUrl);
                var request = server.Requests.Single();
                Assert.Equal("POST", request.Method);
                Assert.Equal("/phar!getClientVersion.ft", request.Path);
                Assert.Contains("\"storeId\":42", request.Text);
                Assert.Contains("\"type\":7", request.Text);
                // The _SIGN_ header must equal the upper-case hex MD5 of the body prefixed by the
                // eight bytes of new byte[8].
                byte[] signed = new byte[8].Concat(request.Body).ToArray();
                string sign = string.Concat(MD5.Create().ComputeHash(signed).Select(b => b.ToString("X2")));
                Assert.Equal(sign, request.Headers["_SIGN_"]);
            }
        }

        [Fact]
        public void DownloadResumesAPartlyDownloadedPackage()
        {
            // 3000 bytes in a repeating pattern, of which the first 1000 are already on disk as a
            // partial download.
            byte[] package = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(dir + "Update/app.zip", package.Take(1000).ToArray());
            using (var server = new LocalHttpServer(r =>
            {
                string range = r.Headers["Range"];
                // HEAD and a GET without Range get the whole package, so the client learns its
                // full length.
                if (r.Method == "HEAD" || range == null)
                {
                    return new LocalHttpServer.Reply { Body = package };
                }
                // For "bytes=1000-" this gives 1000, so the reply holds the remaining 2000 bytes
                // with Content-Range bytes 1000-2999/3000.
                int from = int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
                var reply = new LocalHttpServer.Reply { Status = 206, Body = package.Skip(from).ToArray() };
                reply.Headers["Content-Range"] = "bytes " + from + "-" + (package.Length - 1) + "/" + package.Length;
                return reply;
            }))
            {
                bool done = new HttpDownload().DownloadFile(server.Url + "app.zip", dir + "Update\\app.zip");

                Assert.True(done);
                Assert.Equal(package, File.ReadAllBytes(dir + "Update/app.zip"));
                // Only the missing tail was requested.
                Assert.Equal("bytes=1000-", server.Requests.Single(r => r.Method == "GET").Headers["Range"]);
            }
        }

        [Fact]
        public void BackupThenUnzipOverTheProgramFolderThenNewCurrentVersion()
        {
            WriteUpdateConfig("");
            // The archive replaces JalriNix.exe and adds Config/app.xml in a new subfolder.
            File.WriteAllBytes(dir + "Update/app.zip", Zip(("JalriNix.exe", "new"), ("Config/app.xml", "<app/>")));
            var files = FileOperatorOnDir();
            var backedUp = new System.Collections.Generic.List<FileMoveInfo>();

            Assert.True(files.BackUpFile(ref backedUp));
            Assert.True(files.UnZipFile(dir + "Update\\app.zip", dir));
            ConfigHelper.SetXmlConfig("UpdateConfig.xml", "CurrentVersion", "1.0.0.2");

            Assert.Equal("old", File.ReadAllText(dir + "Backup/JalriNix.exe"));
            // The Update folder holding the package is left out of the backup.
            Assert.False(Directory.Exists(dir + "Backup/Update"));
            Assert.Equal("new", File.ReadAllText(dir + "JalriNix.exe"));
            Assert.Equal("<app/>", File.ReadAllText(dir + "Config/app.xml"));
            Assert.Equal("1.0.0.2", ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CurrentVersion"));
        }

        [Fact]
        public void FailedUnzipIsRolledBackFromTheBackup()
        {
            // Half of this archive keeps the small first entry whole but cuts into the long
            // Big.dll, so the unzip fails after it has written JalriNix.exe.
            byte[] zip = Zip(("JalriNix.exe", "new"), ("Big.dll", string.Concat(Enumerable.Range(0, 500).Select(i => Guid.NewGuid()))));
            File.WriteAllBytes(dir + "Update/app.zip", zip.Take(zip.Length / 2).ToArray());
            var files = FileOperatorOnDir();
            var backedUp = new System.Collections.Generic.List<FileMoveInfo>();
            var rolledBack = new System.Collections.Generic.List<FileMoveInfo>();

            Assert.True(files.BackUpFile(ref backedUp));
            Assert.False(files.UnZipFile(dir + "Update\\app.zip", dir));
            // The failed unzip leaves the new file in place; only RollBackFile brings back the
            // backed-up one.
            Assert.Equal("new", File.ReadAllText(dir + "JalriNix.exe"));
            Assert.True(files.RollBackFile(ref rolledBack));

            Assert.Equal("old", File.ReadAllText(dir + "JalriNix.exe"));
            Assert.NotEmpty(files.Error);
        }

        [Fact]
        public void KioskBusyFlagReachesTheUpdaterThroughSharedMemory()
        {
            // Two separate instances stand for the two processes, so a flag set through one is
            // read through the other.
            var kiosk = new ProcessImp();
            IProcessMonitor updater = new ProcessImp();

            kiosk.SetAppWorking();
            Assert.Equal(1, updater.AppIsWorking());
            kiosk.SetAppFree();
            Assert.Equal(0, updater.AppIsWorking());
            kiosk.SetAppClosed();
            Assert.Equal(-2, updater.AppIsWorking());
        }
    }
}
