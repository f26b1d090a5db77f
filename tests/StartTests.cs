using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using JalriNix;
using JalriNix.Windows.Update;
using LORVETRO.Flow.FlowControl;
using LORVETRO.UI.Framework.View.Views;
using LORVETRO.UI.View.Mode;
using Newtonsoft.Json;
using Tests.TestSupport;
using Xunit;
using Version = LORVETRO.Trade.APPMWebService.Entries.RequestEntry.Version;

namespace Tests
{
    /// <summary>
    /// The kiosk's start as 025 joins it, where no WPF type is loaded: MainWindow's Worker queue and the
    /// version gate's hand-over to the updater. (025's APPMWebService logs its failures through App.OSSLog,
    /// and App is the WPF Application, so none of its calls can be compiled under Mono.)
    /// </summary>
    public class StartTests
    {
        // The Worker with its MainWindow work replaced by a record of what it was handed and on which thread.
        class RecordingWorker : Worker
        {
            public readonly List<string> Done = new List<string>();
            public readonly HashSet<int> Threads = new HashSet<int>();
            public readonly ManualResetEventSlim Reached = new ManualResetEventSlim();

            protected override void DoWork(QueueData data)
            {
                lock (Done)
                {
                    Done.Add(data.type.ToString());
                    Threads.Add(Thread.CurrentThread.ManagedThreadId);
                }
                if (data.type == QueueDataType.init_UI)
                    Reached.Set();
            }
        }

        [Fact]
        public void WorkerRunsItemsInOrderOnItsOwnThreadAndStopsAtExit()
        {
            var worker = new RecordingWorker();
            worker.Put(new QueueData(QueueDataType.init_data));
            worker.StartWork();
            worker.Put(new QueueData(QueueDataType.init_url));
            worker.Put(new QueueData(QueueDataType.heartbeat));
            worker.Put(new QueueData(QueueDataType.init_UI));
            Assert.True(worker.Reached.Wait(5000));

            worker.Put(new QueueData(QueueDataType.exit_app));
            worker.Put(new QueueData(QueueDataType.heartbeat));
            Thread.Sleep(300);

            Assert.Equal("init_data,init_url,heartbeat,init_UI", string.Join(",", worker.Done));
            Assert.Single(worker.Threads);
            Assert.DoesNotContain(Thread.CurrentThread.ManagedThreadId, worker.Threads);
        }

        [Fact]
        public void WorkerRunsNothingAfterStopWork()
        {
            var worker = new RecordingWorker();
            worker.StartWork();
            worker.StopWork();
            worker.Put(new QueueData(QueueDataType.heartbeat));
            Thread.Sleep(300);
            Assert.Empty(worker.Done);
        }

        // Version gate: Update.UpdateUpdater fetches Updater.exe with HttpDownload (replacing the old file), and
        // StartUpdater writes VersionInfo.json from DataThatPcToUpdate, which the updater reads as UpdateProgramArg.
        [Fact]
        public void UpdaterIsDownloadedAndReadsTheVersionTheKioskHandsOver()
        {
            byte[] exe = Encoding.ASCII.GetBytes("MZ-updater-build-2");
            string file = Path.Combine(Path.GetTempPath(), "Updater-" + Guid.NewGuid().ToString("N") + ".exe");
            File.WriteAllText(file, "old");
            try
            {
                using (var server = new LocalHttpServer(r => new LocalHttpServer.Reply { Body = exe, ContentType = "application/octet-stream" }))
                {
                    Assert.True(new HttpDownload().DownloadFile(server.Url + "files/Updater.exe", file, true));
                    Assert.Equal(exe, File.ReadAllBytes(file));
                }
            }
            finally
            {
                File.Delete(file);
            }

            var data = new DataThatPcToUpdate { version = new Version { version = "1.2.0.0", compatibleVersion = "1.1.0.0", fileUrl = "http://f/u.zip" } };
            var arg = Updater.JsonHelper.Deserialize<SyreTia.DataDefine.UpdateProgramArg>(JsonConvert.SerializeObject(data), Encoding.UTF8);
            Assert.Equal("1.1.0.0", arg.version.compatibleVersion);
            Assert.Equal("http://f/u.zip", arg.version.fileUrl);
        }
    }
}
