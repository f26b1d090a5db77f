/*
 * Runs the consultation entry dialog. On load it clears UserInfoDmn, picks the left image and
 * right panel from the shared business type and the isRealNameRegister and isShowQrcode flags, and
 * starts a one-second countdown. The dialog ends through DialogResult. It becomes true on a
 * successful scan or a confirm button, and false on the close button, a failed scan, the QR
 * timeout or the countdown reaching zero. Real-name registration takes two scan callbacks, type 0
 * then type 1, and only a type 1 success after a type 0 success completes it. Window_Unloaded
 * stops the timer, closes helper windows and switches both QR controls off.
 */
using SyreTia.Log;
using DradaRio;
using DradaRio.Business;
using DradaRio.User;
using LORVETRO.Trade.ReciveSerImp;
using LORVETRO.UI.View.Views;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Home.Control;
using JalriNix;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// UserNotes3.xaml 的交互逻辑
    /// </summary>
    public partial class UserNotes3 : Window

    {
        /// <summary>
        /// Reads and writes ConsultBusinessDmn.Instance.BusinessType, so setting it changes the
        /// business type for every user of that instance.
        /// </summary>
        public static JalriNix.EntryType Entry {
            get {
                return ConsultBusinessDmn.Instance.BusinessType;
            }
            set {
                ConsultBusinessDmn.Instance.BusinessType = value;
            }
        }
        /// <summary>
        /// Set only after a successful type 0 real-name callback and reset in Window_Loaded. A type
        /// 1 success is ignored while it is false.
        /// </summary>
        private bool IsWait;
       
        /// <summary>
        /// Both flags are read by ShowRightArea during Window_Loaded, so they must be set before
        /// the window is shown.
        /// </summary>
        public bool isShowQrcode;
        public bool isRealNameRegister;
       private int qrCodeType = 1;
        private int qrCodeSource = 1;
        private DispatcherTimer countDownTimer;
        /// <summary>
        /// Seconds left before the dialog closes itself. 300 ticks of one second give five minutes.
        /// </summary>
        private int countSize;
        PrevConsultPopupWnd prevConsultw;
        Views.Home.PhoneRegistrationWaitWindow waitWindow;
        public UserNotes3()
        {
            InitializeComponent();
            countSize = 300;
            TimerInit();
        }
        private void TimerInit()
        {
            try
            {
                countDownTimer = new DispatcherTimer();
                countDownTimer.Interval = TimeSpan.FromSeconds(1);
                countDownTimer.Tick += CountDownTimerTick;
            }
            catch (Exception)
            {
            }
        }
       
        private void CountDownTimerTick(object sender, EventArgs e)
        {
            // Decrements once per second. At zero, DialogResult false closes the dialog, and
            // Window_Unloaded then stops the timer.
            countSize--;
            if (countSize <= 0)
            {
                this.DialogResult = false;
            }
        }
        

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // UserInfoDmn is cleared on every load, before any panel is set up.
            UserInfoDmn.Instance.Clear();
            this.ShowLeftImage();
            this.ShowRightArea();
           
            this.IsWait = false;
            // Resets the countdown and the real-name wait state on each load, so a reused instance
            // starts again from 300 seconds.
            this.countSize = 300;
            this.countDownTimer.Start();
        }

        private void ShowLeftImage()
        {
            try
            {
                if (Entry == EntryType.WESTERN)
                {
                    this.aiKnagArea.Visibility = Visibility.Visible;
                    this.ftArea.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.aiKnagArea.Visibility = Visibility.Collapsed;
                    this.ftArea.Visibility = Visibility.Visible;
                }
            }
            catch 
            {
            }
        }

       
        public void ShowRightArea()
        {
            // Every panel is collapsed first, so each call starts from the same state and only the
            // branch below decides what becomes visible.
            this.realNameArea.Visibility = Visibility.Collapsed;
            this.medicarePrescriptionArea.Visibility = Visibility.Collapsed;
            this.realNameRegisterArea.Visibility = Visibility.Collapsed;
            this.realNameQrCodeArea.Visibility = Visibility.Collapsed;
            this.realNameSplitLine.Visibility = Visibility.Collapsed;
            this.serviceTimePrompt.Visibility = Visibility.Collapsed;
            this.securityPrompt.Visibility = Visibility.Collapsed;
           
            // The HYP business type shows only the medicare prescription panel and no QR code at
            // all.
            if (Entry == EntryType.HYP)
            {
                this.medicarePrescriptionArea.Visibility = Visibility.Visible;
                return;
            }

            // Both branches show the same two areas and switch between the QR controls through
            // IsShow. Only the real-name branch adds the security prompt and the WeChat tip.
            if(isRealNameRegister)
            {
                title.Text = "实名登记入口";
                securityPrompt.Visibility = Visibility.Visible;
                this.realNameQrcode.IsShow = true;
                this.qrcode.IsShow = false;
                this.realNameArea.Visibility = Visibility.Visible;
                this.realNameQrCodeArea.Visibility = Visibility.Visible;
                WeChatTip.Visibility = Visibility.Visible;
            }
            else
            {
                this.qrcode.IsShow = true;
                this.realNameQrcode.IsShow = false;
                title.Text = "扫码咨询";
                this.realNameArea.Visibility = Visibility.Visible;
                this.realNameQrCodeArea.Visibility = Visibility.Visible;
                WeChatTip.Visibility = Visibility.Collapsed;
                if (isShowQrcode)
                {
                    this.serviceTimePrompt.Visibility = Visibility.Visible;
                }
            }
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            
            try
            {
                // The steps run in order inside one try. An exception at any step is logged, and
                // the remaining steps are skipped.
                HttpWebRevImp.Instance.Close();
                if (this.countDownTimer != null)
                {
                    this.countDownTimer.Stop();
                }
                if (prevConsultw != null&&prevConsultw.IsLoaded)
                {
                    prevConsultw.Close();
                }
                qrcode.IsShow = false;
                realNameQrcode.IsShow = false;
            }
            catch (Exception ee)
            {
                PelveNo.Instance.WriteLog("LORVETRO.UI.View UserNotes3 Window_Unloaded", ee);
            }
        }

        /// <summary>
        /// Builds the same overlay as InputDrugPriceWindow.ShowDialog. The content keeps its
        /// designed size, the window stretches over or maximizes with the owner, and a 30% black
        /// backdrop closes the dialog on click without setting DialogResult. It applies only when
        /// called through a UserNotes3 reference.
        /// </summary>
        public new bool? ShowDialog()
        {
            var UIContent = this.Content as FrameworkElement;
            UIContent.Width = this.Width;
            UIContent.Height = this.Height;
            Owner = Owner == null ? Application.Current.MainWindow : Owner;
            if (Owner.WindowState == WindowState.Maximized)
                this.WindowState = WindowState.Maximized;
            else
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }
            Border bg = new Border();
            bg.Width = Owner.ActualWidth;
            bg.Height = Owner.ActualHeight;
            bg.Background = System.Windows.Media.Brushes.Black;
            bg.Opacity = 0.3;
            bg.MouseUp += (s, e) => { Close(); };
            this.RemoveLogicalChild(UIContent);
            Grid grid = new Grid();
            grid.Children.Add(bg);
            grid.Children.Add(UIContent);
            this.Content = grid;
            return base.ShowDialog();
        }
        private void Run_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An existing popup is closed only if it is still the active window. The new popup is
            // modal, so this handler waits until it is closed.
            if (prevConsultw != null&&prevConsultw.IsActive) {
                prevConsultw.Close();
            }
            prevConsultw = new PrevConsultPopupWnd();
            prevConsultw.ShowDialog();
        }

        public void realNameQrcode_ScanQrcodeCallBack(object sender, RoutedEventArgs e)
        {
            try
            {
                PelveNo.Instance.WriteLog("UserNotes3，回调");
                // An argument of any other event-args type makes this a null dereference, which
                // the catch below logs.
                WeChatCallBackData<object> data = (e as ScanQrcodeCallBackRoutedEventArgs).data;
                // Type 0 is the first stage. A failure ends the dialog with false. A success sets
                // IsWait, closes any earlier wait window, and opens a new non-modal one owned by
                // this dialog; its cancel button ends the dialog with false.
                if (data.type == 0)
                {
                    if (data.code !=0)
                    {
                        this.OnGetWechatCallBackData();
                        return;
                    }
                    this.IsWait = true;
                    if (waitWindow!=null&&waitWindow.IsLoaded) {
                       waitWindow.Close();
                    }
                    waitWindow = new Views.Home.PhoneRegistrationWaitWindow();
                    waitWindow.Owner = this;
                    waitWindow.CancleBtnClickCallBack += () =>
                    {
                        PelveNo.Instance.WriteLog("PhoneRegistrationWaitWindow，CancleBtnClick");
                        this.DialogResult = false;
                    };
                    waitWindow.Show();
                }
                else if (data.type == 1)
                {
                    // Type 1 is the second stage. A failure ends the dialog with false. A success
                    // closes it with true only if a type 0 success came first.
                    if (data.code != 0)
                    {
                        this.OnGetWechatCallBackData();
                        return;
                    }
                    if(IsWait)this.DialogResult = true;
                   
                }
                else
                {
                    PelveNo.Instance.WriteLog($"LORVETRO.UI.View UserNotes3 realNameQrcode_ScanQrcodeCallBack data.type={ data.type}");
                }
            }
            catch (Exception ee)
            {
                PelveNo.Instance.WriteLog("LORVETRO.UI.View UserNotes3 realNameQrcode_ScanQrcodeCallBack", ee);
            }
        }

        /// <summary>
        /// Sets DialogResult to false, which starts closing the dialog, and then shows the failure
        /// message through PromptWindow4.Instance2.
        /// </summary>
        private void OnGetWechatCallBackData()
        {
            PelveNo.Instance.WriteLog("UserNotes3，OnGetWechatCallBackData");
            this.DialogResult = false;
            LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("获取微信用户信息失败！", true, "确定", null) ;
         
        }
        public void qrcode_ScanQrcodeCallBack(object sender, RoutedEventArgs e)
        {
            try
            {
                // Code 0 ends the dialog with true and any other code ends it with false. The
                // plain QR code has no two-stage wait.
                if ((e as ScanQrcodeCallBackRoutedEventArgs).data.code == 0)
                {
                    this.DialogResult = true;
                }
                else
                {
                    this.DialogResult = false;
                }
            }
            catch (Exception ee)
            {
                PelveNo.Instance.WriteLog("LORVETRO.UI.View UserNotes3 qrcode_ScanQrcodeCallBack", ee);
            }
           
        }

        private void qrcode_TimeOut(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
