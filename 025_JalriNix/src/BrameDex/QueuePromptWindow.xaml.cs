/*
 * Shows a modal queue prompt for a consultation and polls the consultation service until the
 * patient can be seen. A "ShowQueueUpNumber" message reads the view model, builds the queue
 * request and runs one poll at once. If that poll does not finish, a five-second timer repeats it
 * and closes the window when it returns true. An empty queue list fills the consult page with the
 * doctor's details and signals the consultation UI to start. Unloading unregisters the messages
 * and stops the timer.
 */
using LORVETRO.UI.View;
using GalaSoft.MvvmLight.Messaging;
using JalriNix.BrameDex.Common;
using JalriNix.BrameDex.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace JalriNix.BrameDex
{
    /// <summary>
    /// QueuePromptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QueuePromptWindow : Window
    {
        /// <summary>
        /// Ticks only start from ShowQueueNumber, which sets queueUp and vm first, so a timer tick
        /// never runs before those fields are set.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        ConsultQueueUp queueUp;
        ConsultQueueUpResponse queueUpResponse;
        QueuePromptVM vm;
        public QueuePromptWindow()
        {
            InitializeComponent();
            Messenger.Default.Register<string>(this, "ShowQueueUpNumber", ShowQueueNumber);
            Messenger.Default.Register<string>(this, "ShowError", ShowError);
            timer.Interval = TimeSpan.FromSeconds(5);
            timer.Tick += (s, ex) =>
            {
                if (TimerTick())
                {
                    this.Close();
                }
            };
        }

        /// <summary>
        /// Returns true only when the consultation can begin. Every other path returns false, which
        /// keeps the window open and the timer polling; the failure paths log their error code.
        /// </summary>
        bool TimerTick()
        {
            int iRet = BrameDexWebService.GetInstance().GetCallQueue(queueUp, ref queueUpResponse);
            // A nonzero code is a failure, and any info text the service sent back replaces the
            // prompt.
            if (iRet != 0)
            {
                if (queueUpResponse != null && queueUpResponse.info != null && !string.IsNullOrEmpty(queueUpResponse.info))
                    PromptText.Text = queueUpResponse.info;
                App.OSSLog.Error(string.Format("QueuePromptWindow GetCallQueue,{0}", iRet));
                return false;
            }

            int iRet2 = 998;
            // When isFirst is 1, the consultation is also added to the call queue. If that fails,
            // the tick ends without reading the queue list.
            if (queueUpResponse.isFirst == 1)
            {
                CallQueue callQueue = new CallQueue()
                {
                    UserId = vm.userId,
                    StaffId = vm.doctor.StaffId.ToString(),
                    ConsultId=vm.item.ConsultId.ToString(),
                    Method="addCallQueue",
                    Service="consultService",
                    SC="ZENLAVIA_WIN",
                    VDeviceNumver="ZENLAVIA_WIN"
                };
                CallQueueResponse response = new CallQueueResponse();
                iRet2 = BrameDexWebService.GetInstance().AddToQueue(callQueue, response);
                if (iRet2 != 0)
                {
                    App.OSSLog.Error(string.Format("加入队列失败，AddToQueue,{0}", iRet2));
                    return false;
                }
            }

            // A missing or empty queue list means nobody is ahead. The doctor's account is
            // fetched, the start time is stamped, and the doctor card for the consult page is
            // built from the view model's doctor.
            if (queueUpResponse == null || queueUpResponse.queueList == null || queueUpResponse.queueList.Count == 0)
            {
                DradaRio.FamousDoctor doctor = new DradaRio.FamousDoctor();
                APPMWebService.GetAccount getAccount = new APPMWebService.GetAccount();

                iRet = APPMWebService.GetInstance().GetDoctorAccount(vm.doctor.StaffId.ToString(), ref getAccount);

                if (iRet != 0)
                {
                    App.OSSLog.Error("获取医生信息失败");
                    return false;
                }
                vm.Start = DateTime.Now;
                doctor.account = getAccount.account;
                doctor.avatar = vm.doctor.StaffIcon;
                doctor.cnName = vm.doctor.OrgName;
                doctor.fullName = vm.doctor.StaffName;
                doctor.grade = vm.doctor.EvNum.ToString();
                doctor.profession = vm.doctor.GootAt;
                doctor.profile = vm.doctor.StaffRemark;
                doctor.supDpmtName = vm.doctor.DepName;
                doctor.BramedexConsult = true;
                JalriNix.ViewModel.ConsultPageVM consultPageVm = MainWindow.kConsultPage.DataContext as JalriNix.ViewModel.ConsultPageVM;
                consultPageVm.DoctorInfo = doctor;
                // The consult page view model already holds DoctorInfo when the begin message goes
                // out.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<int>(10, "BramedexConsultBeginUI");

                return true;
            }
            else
            {
                int index = 0;
                // The index counts the entries ahead of this consultation. With queue IDs A, B, C
                // and our ID C, it ends at 2; if the ID is absent, it equals the list length.
                foreach (var queueInfo in queueUpResponse.queueList)
                {
                    if (queueInfo.ConsultId == vm.item.ConsultId.ToString())
                    {
                        break;
                    }
                    index++;
                }
                PromptText.Text = "您前面还有" + index + "人，请等待";

                return false;
            }
        }

        public void ShowQueueNumber(string ss)
        {
            vm = this.DataContext as QueuePromptVM;
            queueUp = new ConsultQueueUp()
            {
                Method = "getCallQueue",
                Service = "consultService",
                UserId = vm.userId.ToString(),
                StaffId = vm.doctor.StaffId.ToString(),
                ConsultId=vm.item.ConsultId.ToString(),
                SC="ZENLAVIA_WIN",
                VDeviceNumber="ZENLAVIA_WIN"
            };
            queueUpResponse = new ConsultQueueUpResponse();
            // One poll runs immediately so the user does not wait five seconds. The timer starts
            // only if the consultation cannot begin yet.
            if (!TimerTick())
                timer.Start();
            else
                this.Close();
        }

        public void ShowError(string error)
        {
            PromptText.Text = error;
        }
        /// <summary>
        /// 显示模态窗口
        /// </summary>
        /// <returns></returns>
        new public bool? ShowDialog()
        {
            // Hides Window.ShowDialog, so only calls made through a QueuePromptWindow reference
            // get the dimmed overlay. The content takes the window's size before the window is
            // resized to its owner.
            FrameworkElement element = this.Content as FrameworkElement;
            element.Width = this.Width;
            element.Height = this.Height;

            // Without an owner, the main window is used. A maximized owner maximizes this window;
            // otherwise the window takes the owner's actual size.
            this.Owner = this.Owner ?? Application.Current.MainWindow;
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }

            Border border = new Border();
            border.Width = this.Owner.ActualWidth;
            border.Height = this.Owner.ActualHeight;
            border.Background = Brushes.Black;
            border.Opacity = 0.3d;
            // The content is detached as a logical child so it can be placed in the grid, on top
            // of a black border at 0.3 opacity that covers the owner's area.
            this.RemoveLogicalChild(element);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(element);
            this.Content = grid;
            return base.ShowDialog();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unregistering keeps the messenger from calling into a closed window, and stopping
            // the timer ends the polling.
            Messenger.Default.Unregister<string>(this, "ShowQueueUpNumber", ShowQueueNumber);
            Messenger.Default.Unregister<string>(this, "ShowError", ShowError);
            timer.Stop();
        }

        private void TextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Leaving the queue sends 5 on "BramedexConsultEnd" before the window closes.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<int>(5, "BramedexConsultEnd");
            this.Close();
        }
    }
}
