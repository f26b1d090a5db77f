/*
 * Lets a pharmacist authorise a local prescription check by password on an on-screen keypad or by
 * fingerprint, or hand the check over to a remote audit. Show and ShowDialog wrap the XAML content
 * in a grid above a translucent backdrop sized to the active window, and a click on that backdrop
 * stops any fingerprint read and closes the window. The kLocalPharmVerifyMode parameter chooses
 * the starting mode on load. Password login sends the selected account and password to the
 * HotelPharmValidate service. Fingerprint login fetches the selected account's stored prints, then
 * a background task reads the scanner and compares the scan with each print in turn, making every
 * UI change through the Dispatcher. Success in either path calls LocalPharmLoginSuccessCallback
 * and closes the window, with a true dialog result when it is modal.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using System.Collections.ObjectModel;
using LORVETRO.UI.View.Common;
using DradaRio.SysPara;
using SyreTia.Log;
using SyreTia.Utility;
using System.Threading.Tasks;
using System.Threading;
using System.Text;

namespace LORVETRO.UI.View
{
    public partial class LocalCheckRecipeWindow : Window
    {

        /// <summary>
        /// Created empty in the constructor; this window is its own DataContext, so bindings in the
        /// view resolve against these properties.
        /// </summary>
        public ObservableCollection<LocalPharm> LocalPharmList { get; set; }
        // 选中的完成初始化默认选中的医生
        public LocalPharm SelectedItem { get; set; }
        // 任务
        /// <summary>
        /// 用于当用户点击指纹验证药师按钮后，
        /// 1：中途切换验证方式,波动就会取消任务
        /// 2：当之前任务没有结束时，单次点击取消之前的任务
        /// </summary>
        Task task;
        // 是否为指纹验证，主要用于isFinger控制
        bool isFinger = false;
        // 是否选择了远程审方取消登陆
        public bool IsRemoteCheck = false;
        // 登陆成功
        public Action<LocalPharm> LocalPharmLoginSuccessCallback;
        // 远程审方
        public Action RemoteCheckCallback;
        // 所有药师指纹
        private Result<List<GetDocFingerprintRsp>, object> rsp;


        /// <summary>
        /// Static, so every window shares one token source; its token is passed to each fingerprint
        /// read task.
        /// </summary>
        private static readonly CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
        public LocalCheckRecipeWindow()
        {
            InitializeComponent();
            this.DataContext = this;
            LocalPharmList = new ObservableCollection<LocalPharm>();
        }
        #region Show_Handle
        /// <summary>
        /// 模态窗口，会覆盖在处方单上
        /// </summary>
        public new bool? ShowDialog()
        {
            // The content keeps the window's original size while the window grows to cover its
            // owner. The content is removed as a logical child and placed above a 30% black border
            // in a new grid, so clicks outside the content land on the border.
            FrameworkElement ele = this.Content as FrameworkElement;
            ele.Width = this.Width;
            ele.Height = this.Height;
            // The owner is the currently active window, falling back to the main window, so the
            // overlay covers whatever window is in front.
            Owner = GetForegroundWindow();
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }
            Border brd = new Border();
            brd.Width = Owner.ActualWidth;
            brd.Height = Owner.ActualHeight;
            brd.Background = Brushes.Black;
            brd.Opacity = 0.3;
            brd.MouseUp += (s, e) =>
            {
                // A pending fingerprint read is cancelled before closing, so the scanner is not
                // left waiting for a finger.
                FingerSDK.CancelRead();
                Close();
            };
            this.RemoveLogicalChild(ele);
            Grid panel = new Grid();
            panel.Children.Add(brd);
            panel.Children.Add(ele);
            this.Content = panel;
            return base.ShowDialog();
        }

        public new void Show()
        {
            // Same overlay setup as ShowDialog, but base.Show returns at once and the caller
            // continues without a dialog result.
            FrameworkElement ele = this.Content as FrameworkElement;
            ele.Width = this.Width;
            ele.Height = this.Height;
            Owner = GetForegroundWindow();
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }
            Border brd = new Border();
            brd.Width = Owner.ActualWidth;
            brd.Height = Owner.ActualHeight;
            brd.Background = Brushes.Black;
            brd.Opacity = 0.3;
            brd.MouseUp += (s, e) =>
            {
                FingerSDK.CancelRead();
                Close();
            };
            this.RemoveLogicalChild(ele);
            Grid panel = new Grid();
            panel.Children.Add(brd);
            panel.Children.Add(ele);
            this.Content = panel;
            base.Show();
        }

        private Window GetForegroundWindow()
        {
            // Returns the first active window in Application.Current.Windows, or MainWindow when
            // none is active.
            WindowCollection windows = Application.Current.Windows;
            for (int i = 0; i < windows.Count; i++)
            {
                if (windows[i].IsActive)
                {
                    return windows[i];
                }
            }
            return Application.Current.MainWindow;
        }
        #endregion

        #region 元素 选中
        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            // The button caption decides the action: "清空" clears the password, "删除" removes its
            // last character and does nothing when it is empty, "确定" submits, and any other
            // caption is appended to the password.
            Button btn = e.Source as Button;
            if ((string)btn.Content == "清空")
            {
                password.Clear();
            }
            else if ((string)btn.Content == "删除")
            {
                if (password.Password.Length > 0)
                {
                    password.Password = password.Password.Remove(password.Password.Length - 1, 1);
                }
            }
            else if ((string)btn.Content == "确定")
            {
                // Submitting needs a selected pharmacist and a non-empty password; if either is
                // missing, a prompt is shown and nothing is sent.
                if (SelectedItem == null)
                {
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("请选择医生！");
                    return;
                }

                if (string.IsNullOrEmpty(password.Password))
                {
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("请输入密码！");
                    return;
                }
                LocalPharmValidateReq req = new LocalPharmValidateReq
                {
                    account = this.SelectedItem.account,
                    password = this.password.Password
                };

                Result<object, object> res = new Result<object, object>();
                var i = DradaRio.Service.APPMWebService.Instance.CallService("APPMWebService", "HotelPharmValidate", req, ref res);
                // A return of 0 means validated, -37 is reported as a wrong password and any other
                // code as another error; on failure the window stays open so the user can try
                // again.
                if (i == 0)
                {
                    this.LocalPharmLoginSuccessCallback?.Invoke(this.SelectedItem);
                    // A modal window is closed by setting DialogResult to true, which ShowDialog's
                    // caller receives; a non-modal window is closed directly.
                    if (WindowHelper.IsModal(this))
                    {
                        this.DialogResult = true;
                    }
                    else
                    {
                        this.Close();
                    }
                }
                else if (i == -37)
                {
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("驻店药师授权失败，密码错误");
                }
                else
                {
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("驻店药师授权失败，其它错误");
                }
            }
            else
            {
                password.Password += (string)btn.Content;
            }
        }
        /// <summary>
        /// 左边医生列表
        /// 1：指纹验证：当验证方式处于指纹时点击列表，会自动请求指纹
        /// 2：密码登录
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any typed password is cleared on each new selection. In fingerprint mode, or when
            // the parameter forces it, the current read is cancelled and a pool task polls every
            // 50 ms until the previous read task finishes, then runs FingerLogin on the UI thread
            // for the new selection.
            this.password.Password = string.Empty;
            if (this.isFinger || SystemParasContainer.Instance["kLocalPharmVerifyMode"] == 2)
            {
                FingerSDK.CancelRead();//如果有之前的在调用指纹仪将其取消

                Task.Factory.StartNew(() =>
                {
                    if (this.task != null)
                    {
                        // 等待之前的指纹仪请求完成
                        while (!this.task.IsCompleted)
                        {
                            Thread.Sleep(50);
                        }
                    }
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        this.FingerLogin();
                    }));

                });
            }
        }

        /// <summary>
        /// 刚开始加载窗体：
        /// 1：验证方式为密码或者混合默认为密码登陆
        /// 2：验证方式为指纹登陆则默认指纹登陆
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IsRemoteCheck = false;
            // Mode 0 shows the mode selector with password chosen. Mode 1 hides the selector and
            // stretches the password grid over both rows. Mode 2 does the same for the fingerprint
            // grid and sets isFinger. Any other value chooses password and leaves the selector as
            // it is.
            switch (SystemParasContainer.Instance["kLocalPharmVerifyMode"])
            {
                case 0:
                    NaviPanel.Visibility = Visibility.Visible;
                    Pwd.IsChecked = true;
                    break;
                case 1:
                    NaviPanel.Visibility = Visibility.Hidden;
                    Pwd.IsChecked = true;
                    Grid.SetRow(grid_pwd, 0);
                    Grid.SetRowSpan(grid_pwd, 2);
                    break;
                case 2:
                    NaviPanel.Visibility = Visibility.Hidden;
                    Finger.IsChecked = true;
                    Grid.SetRow(grid_finger, 0);
                    Grid.SetRowSpan(grid_finger, 2);
                    this.isFinger = true;
                    this.errTips.Visibility = Visibility.Hidden;
                    break;
                default:
                    Pwd.IsChecked = true;

                    break;
            }
        }

        /// <summary>
        /// 指纹登陆
        /// </summary>
        private void FingerLogin()
        {
            // Must run on the UI thread, since it touches errTips directly. It loads the selected
            // account's prints into rsp; a failed call only logs, and an empty result shows
            // "指纹未采集！" without using the scanner.
            this.errTips.Visibility = Visibility.Hidden;
            QueryDetail req = new QueryDetail
            {
                account = this.SelectedItem.account
            };
            var i = DradaRio.Service.APPMWebService.Instance.CallService("APPMWebService", "GetDocFingerprint", req, ref this.rsp);
            if (i != 0)
            {
                PelveNo.Instance.WriteLog(string.Format("获取指纹接口失败 rtv:{0}", i));
                return;
            }
            if ((this.rsp?.result?.Count ?? 0) == 0)
            {
                this.errTips.Visibility = Visibility.Visible;
                this.errTips.Text = "指纹未采集！";
                return;
            }
            this.ReadAndMatchFiger();
        }

        /// <summary>
        /// 再次尝试指纹登陆
        /// </summary>
        private void ReTryFingerLogin()
        {
            // Runs from the retry prompt on the UI thread; it hides the tip and starts a new read
            // with the prints already held in rsp, without fetching them again.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.errTips.Visibility = Visibility.Hidden;
            }));
            this.ReadAndMatchFiger();
        }

        /// <summary>
        /// 读取指纹并进行匹配-异步
        /// </summary>
        private void ReadAndMatchFiger()
        {
            // Any read still in progress is cancelled first. The task then asks for a finger, and
            // if capture fails it reports a scanner problem and ends without matching.
            FingerSDK.CancelRead();
            this.task = Task.Factory.StartNew(() =>
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.errTips.Visibility = Visibility.Visible;
                    this.errTips.Text = "请录入指纹";
                }));
                if (FingerSDK.GetFingerForLogin())//获取指纹图片
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        this.errTips.Text = "录入成功，等待匹配";
                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        this.errTips.Text = "请检测指纹仪连接是否正常";
                    }));
                    return;
                }
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.errTips.Text = "匹配中...（不能操作）";
                    // Hit testing is turned off while matching, so the user cannot act mid-match;
                    // a mismatch turns it back on, and a match closes the window.
                    this.IsHitTestVisible = false;
                }));
                if (this.rsp?.result != null)
                {
                    // Stored prints are tried in order, each turned into bytes with
                    // Encoding.Default, and the loop stops at the first match. With three prints
                    // and a match on the second, the first sets "指纹不匹配！" and the second closes the
                    // window. The retry prompt appears only after the last print fails, and
                    // answering yes starts another read.
                    for (int i = 0; i < this.rsp.result.Count; i++)
                    {
                        // 取每一个药师指纹匹配
                        GetDocFingerprintRsp item = this.rsp.result[i];
                        if (FingerSDK.MatchFingers(Encoding.Default.GetBytes(item.fingerno)))
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                LocalPharmLoginSuccessCallback?.Invoke(this.SelectedItem);
                                if (WindowHelper.IsModal(this))
                                {
                                    // DialogResult is set only for a modal window; Close is called
                                    // in both cases.
                                    this.DialogResult = true;
                                }
                                this.Close();
                            }));

                            break;
                        }
                        else
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                this.errTips.Text = "指纹不匹配！";
                                this.IsHitTestVisible = true;
                            }));
                        }
                        // 最后一个重试
                        if (i == this.rsp.result.Count - 1)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                if (ChoiceWindow.Instance.Display("是否重新尝试？", this))
                                {
                                    this.ReTryFingerLogin();
                                }
                            }));
                        }
                    }
                }
            }, cancelTokenSource.Token);

        }

        /// <summary>
        /// 远程审方
        /// </summary>
        private void RemoteRecipeCheck_Click(object sender, RoutedEventArgs e)
        {
            // The scanner read is cancelled before the remote callback runs; the window closes
            // without a dialog result, so a modal caller gets false.
            FingerSDK.CancelRead();
            this.RemoteCheckCallback?.Invoke();
            this.Close();
        }

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting a dialog result, after stopping any pending scanner read.
            FingerSDK.CancelRead();
            Close();
        }
        /// <summary>
        /// 指纹和密码选中
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // The mode comes from the caption: fingerprint sets isFinger and starts a login at
            // once if a pharmacist is already selected, while password clears isFinger and cancels
            // any read in progress.
            RadioButton redio = e.Source as RadioButton;
            if ((string)redio.Content == "指纹登录")
            {
                isFinger = true;
                if (SelectedItem != null)
                {
                    FingerLogin();
                }
            }
            else if ((string)redio.Content == "密码登录")
            {
                isFinger = false;
                FingerSDK.CancelRead();
            }
        }
        #endregion
    }
}
