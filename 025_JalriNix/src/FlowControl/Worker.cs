/*
 * Runs queued work items one at a time on a single background thread, in the order Put received
 * them. Put and the Run loop share the queue and the working flag under one lock, and Put wakes
 * the thread when it waits on an empty queue. Nothing runs until StartWork is called; items Put
 * before that wait in the queue. Each item gets its own Delay and then DoWork, which sends UI
 * changes through the main window's Dispatcher and calls MainWindow or APPMWebService for the
 * rest. StopWork, or an exit_app item, ends the thread and drops whatever is still queued.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using JalriNix;
using LORVETRO.UI.View.Mode;
using SyreTia.Log;

namespace LORVETRO.Flow.FlowControl
{
    /// <summary>
    /// MainWindow's background queue: runs the queued items one after another, in the order they
    /// were put, on its own thread, and hands each to the MainWindow work its type names.
    /// exit_app ends the work; items put after it are not run.
    /// </summary>
    public class Worker
    {
        /// <summary>
        /// Pending items, oldest first; read or changed only while sync is held.
        /// </summary>
        private readonly Queue<QueueData> queue = new Queue<QueueData>();
        private readonly object sync = new object();
        private Thread thread;
        /// <summary>
        /// True from StartWork until StopWork or an exit_app item; Run returns once it reads false.
        /// </summary>
        private bool working;

        public void Put(QueueData data)
        {
            // Null items are dropped here, so Run can read each dequeued item's type without a
            // check.
            if (data == null)
                return;
            lock (sync)
            {
                queue.Enqueue(data);
                // Pulsing inside the lock means the signal cannot slip in between Run's
                // empty-queue check and its Wait.
                Monitor.Pulse(sync);
            }
        }

        public void StartWork()
        {
            lock (sync)
            {
                // A call made while working is already true returns, so repeated calls do not
                // start more threads.
                if (working)
                    return;
                working = true;
            }
            thread = new Thread(Run);
            // As a background thread it does not keep the process alive once the foreground
            // threads end.
            thread.IsBackground = true;
            thread.Name = "Worker";
            thread.Start();
        }

        public void StopWork()
        {
            lock (sync)
            {
                // PulseAll wakes a waiting Run, which sees working false and returns; cleared
                // items never run, but an item already inside DoWork still finishes.
                working = false;
                queue.Clear();
                Monitor.PulseAll(sync);
            }
        }

        private void Run()
        {
            while (true)
            {
                QueueData data;
                lock (sync)
                {
                    // The loop re-checks after each wake, so a pulse that finds the queue still
                    // empty goes back to waiting.
                    while (working && queue.Count == 0)
                        Monitor.Wait(sync);
                    // Checked before dequeuing, so a stop takes priority over items still queued.
                    if (!working)
                        return;
                    data = queue.Dequeue();
                    // exit_app is handled under the lock and never reaches DoWork; the items
                    // queued behind it are discarded.
                    if (data.type == QueueDataType.exit_app)
                    {
                        working = false;
                        queue.Clear();
                        return;
                    }
                }
                // Delay and DoWork run outside the lock, so Put can keep queueing while an item is
                // handled.
                try
                {
                    data.Delay();
                    DoWork(data);
                }
                catch (Exception ex)
                {
                    // A failing item is logged and the loop goes on to the next one.
                    PelveNo.Instance.WriteLog("Worker " + data.type, ex);
                }
            }
        }

        /// <summary>
        /// The MainWindow work of each item type.
        /// </summary>
        protected virtual void DoWork(QueueData data)
        {
            // When there is no main window, the item is dropped without being logged.
            MainWindow main = MainWindow.kMainWindow;
            if (main == null)
                return;
            // A prescription-checking window that timed out: the open checking windows close as their close
            // button closes them, then the kiosk goes back to its default flow as after idle time, and reports free.
            if (data.type == QueueDataType.HomeState || data.type == QueueDataType.RETRIAL_TIMEOUT)
            {
                // Invoke blocks this thread until the windows are cleared, so the BeginInvoke
                // after it is posted only once clearing is done.
                main.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (Window window in Application.Current.Windows)
                    {
                        (window as ThirdPrescriptionCheckingWindow)?.Clear();
                        (window as LORVETRO.UI.View.PrescriptionCheckingWindow)?.Clear();
                    }
                }));
                main.Dispatcher.BeginInvoke(new Action(FlowDriverManager.Instance.StartDefaultWhenTimeOut), DispatcherPriority.Normal);
            }
            // HomeState and RETRIAL_TIMEOUT reach this switch too, after the block above, and then
            // report Free.
            switch (data.type)
            {
                case QueueDataType.init_data:
                    main.VerifyDevice();
                    break;
                case QueueDataType.init_url:
                    main.MustBeDownWork();
                    break;
                case QueueDataType.init_UI:
                case QueueDataType.CheckWindowSize:
                    // Posted without waiting; both item types just put the home page back into the
                    // main frame, if one exists.
                    main.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (MainWindow.kHomePage != null)
                            MainWindow.MainFrame.Content = MainWindow.kHomePage;
                    }), DispatcherPriority.Normal);
                    break;
                case QueueDataType.heartbeat:
                case QueueDataType.HomeState:
                case QueueDataType.RETRIAL_TIMEOUT:
                    if (main.needReLoadUrlInfo)
                        main.GetUrlInfo();
                    // The QueueDataType value itself, cast to int, is the status code that is
                    // sent.
                    APPMWebService.GetInstance().UpdateStatus((int)QueueDataType.Free);
                    break;
                case QueueDataType.heartbeat_Task:
                case QueueDataType.ConsultStart:
                    APPMWebService.GetInstance().UpdateStatus((int)QueueDataType.Busy);
                    break;
                case QueueDataType.GetStoreStatusInfo:
                    if (main.needReLoadUrlInfo)
                        main.GetUrlInfo();
                    break;
                case QueueDataType.GetRemoteStoreConfig:
                    main.GetRemoteStoreConfig();
                    break;
                case QueueDataType.GetRemoteStoreERPConfig:
                    main.GetRemoteStoreERPConfig();
                    break;
                case QueueDataType.UpdateSoftVersion:
                    main.UpdateSoftVersion();
                    break;
                case QueueDataType.GetFunctionConfig:
                    main.GetFunctionConfig();
                    break;
                default:
                    PelveNo.Instance.WriteLog("Worker: no work for " + data.type);
                    break;
            }
        }
    }
}
