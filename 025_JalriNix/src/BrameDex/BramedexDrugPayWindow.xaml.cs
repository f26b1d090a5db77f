/*
 * Collects the pickup or delivery choice and contact details for one prescribed-drug order, places
 * the order, shows payment QR codes, then watches for payment and closes itself. The constructor
 * wires the keyboard handlers and builds two timers but starts neither. submit_Click starts the
 * five-second payment poll once the QR codes are drawn, and then the one-second idle countdown.
 * The poll runs Ckeck on a thread-pool thread, and theCallBack marshals back to the UI thread to
 * open the success window. The shared logcalType mode and the orderResponse filled by submit_Click
 * are read across these methods.
 */
using AnswerCtl;
using static JalriNix.APPMWebService;
using LORVETRO.UI.View;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using JalriNix.BrameDex.Common;

namespace JalriNix.BrameDex
{
    /// <summary>
    /// BramedexDrugPayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BramedexDrugPayWindow : Window
    {

        /// <summary>
        /// Drug, price and contact data passed in by the caller; Window_Loaded shows it and
        /// submit_Click builds the order request from it.
        /// </summary>
        BrameDexDrugOrder order;
        public PrescriptionInfo prescriptionInfo;
        public PrescriptionOrder prescriptionOrder;
        /// <summary>
        /// Reply from placing the order; its data.transSrc is the key the payment poll sends to
        /// Ckeck, so it holds nothing useful until submit_Click has run.
        /// </summary>
        PrescriptionOrder orderResponse;
        /// <summary>
        /// Shared on-screen keyboard; each input handler creates a new one if the proxy gave null.
        /// </summary>
        AnswerInput input = AnswerInputProxy.Instance.InputFrom;
        /// <summary>
        /// One slot per payment method, filled by index in submit_Click when the order needs
        /// payment; otherwise the placeholder objects stay in place.
        /// </summary>
        public PrescriptionPayUrl[] urlResponses = { new PrescriptionPayUrl(), new PrescriptionPayUrl() };
        /// <summary>
        /// Delegate over Ckeck so the poll can run it asynchronously with BeginInvoke and collect
        /// the answer with EndInvoke in theCallBack.
        /// </summary>
        Func<string, string, bool> func = new Func<string, string, bool>(Ckeck);
        public DispatcherTimer countTimer;
        public DispatcherTimer checkPayTimer;
        /// <summary>
        /// Seconds left before the idle close; reset to 119 whenever the mouse has moved.
        /// </summary>
        int count = 120;
        /// <summary>
        /// Changed only by the two mode handlers; submit_Click and the input handlers read it to
        /// decide whether an address is needed.
        /// </summary>
        int logcalType = 3; //（3去药房自取，4配送到家）
        public BramedexDrugPayWindow(PrescriptionInfo info, BrameDexDrugOrder drugOrder)
        {
            InitializeComponent();
            order = drugOrder;
            prescriptionInfo = info;
            userPhone.PreviewMouseUp += InputUserPhone;
            userName.PreviewMouseDown += InputUserName;
            userAddr.PreviewMouseDown += InputUserAddr;

            countTimer = new DispatcherTimer();
            countTimer.Interval = TimeSpan.FromSeconds(1);
            // Each tick shows the current value and then decrements. Starting from 120, the screen
            // reads 120, 119 ... 1, and the window closes on the tick that shows 1, about two
            // minutes after start. Movement resets count to 119, so the next display is 119.
            countTimer.Tick += (s, ex) =>
            {
                if (SyreTia.Utility.MouseMoveHandler.HaveMoved()) count = 119;
                countDown.Text = (count--).ToString();
                if (count == 0)
                {
                    countTimer?.Stop();
                    checkPayTimer?.Stop();
                    this.Dispatcher.Invoke(new Action(() => Close()));
                }
            };

            //5秒检查一次支付情，直到成功
            checkPayTimer = new DispatcherTimer();
            checkPayTimer.Interval = TimeSpan.FromSeconds(5);
            // Each tick starts another asynchronous check without waiting for the previous one, so
            // answers arrive on thread-pool threads in theCallBack. An exception while starting
            // the call is logged and the timer keeps running.
            checkPayTimer.Tick += (s, exc) =>
            {
                try
                {
                    func.BeginInvoke(orderResponse.data.transSrc, "", theCallBack, "");
                }
                catch (Exception ex)
                {
                    App.OSSLog.Error("康源医药买药支付失败" + ex.Message);
                }
            };

        }
        /// <summary>
        /// Asks the payment-status service about one transaction; any exception is logged and
        /// reported as false, so the poll simply tries again on its next tick.
        /// </summary>
        public static bool Ckeck(string transSrc, string vDeviceNumber)
        {
            try
            {
                return BrameDexWebService.GetInstance().CheckPayStatus(transSrc, vDeviceNumber);
            }
            catch (Exception ex)
            {
                App.OSSLog.Error("检查康源医药预约咨询订单支付状态失败" + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// 轮询回调
        /// </summary>
        /// <param name="result"></param>
        public void theCallBack(IAsyncResult result)
        {
            // Runs on a thread-pool thread; EndInvoke returns Ckeck's answer, and a false answer
            // does nothing, leaving the timer polling.
            var curResult = func.EndInvoke(result);
            if (curResult)
            {
                // The success window has to be created on the UI thread, hence Dispatcher.Invoke;
                // the timers are then stopped and this window is closed the same way.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    BrameDexPaySuccessWindow window = new BrameDexPaySuccessWindow();
                    window.Show();
                }));
                checkPayTimer?.Stop();
                countTimer?.Stop();
                this.Dispatcher.Invoke(new Action(() => Close()));
            }
        }
        /// <summary>
        /// Opens the shared keyboard with the phone prompt and writes its result into the phone
        /// box. Submit is enabled only when the phone passes CheckPhone, a name is present and, in
        /// delivery mode (4), an address is present. These input handlers only ever enable it;
        /// turning it off happens in the two mode handlers.
        /// </summary>
        public void InputUserPhone(object sender, MouseButtonEventArgs e)
        {
            if (input == null)
                input = new AnswerInput();
            input.TopMost = true;
            input.InitViewParas("请输入手机号", 0, "");
            userPhone.Text = input.GetResultText();
            if (CheckPhone() && !string.IsNullOrEmpty(userName.Text.Trim()) && (logcalType != 4 || !string.IsNullOrEmpty(userAddr.Text.Trim())))
            {
                submit.IsEnabled = true;
            }

        }
        public void InputUserName(object sender, MouseButtonEventArgs e)
        {
            if (input == null)
                input = new AnswerInput();
            input.TopMost = true;
            input.InitViewParas("请输入联系人姓名", 0, "");
            userName.Text = input.GetResultText();
            if (CheckPhone() && !string.IsNullOrEmpty(userName.Text.Trim()) && (logcalType != 4 || !string.IsNullOrEmpty(userAddr.Text.Trim())))

            {
                submit.IsEnabled = true;
            }
        }
        /// <summary>
        /// The address box is visible only in delivery mode, so this check always demands an
        /// address.
        /// </summary>
        public void InputUserAddr(object sender, MouseButtonEventArgs e)
        {
            if (input == null)
                input = new AnswerInput();
            input.TopMost = true;
            input.InitViewParas("请输入联系人地址", 0, "");
            userAddr.Text = input.GetResultText();
            if (CheckPhone() && !string.IsNullOrEmpty(userName.Text.Trim()) && !string.IsNullOrEmpty(userAddr.Text.Trim()))
            {
                submit.IsEnabled = true;
            }
        }
        /// <summary>
        /// 用正则表达式验证手机号码
        /// </summary>
        /// <returns></returns>
        public bool CheckPhone()
        {
            // Spaces are stripped first, so 138 0000 0000 becomes 13800000000: eleven digits with
            // prefix 13, which passes. The number must start with 1 followed by one of the listed
            // digit pairs, so 12000000000 fails because 2 is not an allowed second digit.
            string phone = userPhone.Text.Replace(" ", "");
            if (phone.Length != 11 || !Regex.IsMatch(phone, @"^1(3[0-9]|4[57]|5[0-35-9]|6[0-9]|7[013678]|8[0-9]|9[0-9])\d{8}$"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the price summary and prefills the phone from the constructor's order; the
            // courier price shown here is later overwritten by the delivery charge in the order
            // reply.
            drugName.Text = order.drugName;
            drugPrice.Text = order.drugPrice.ToString();
            dtugCount.Text = order.drugCount.ToString();
            courierPrice.Text = order.courierPrice.ToString();
            totalMoney.Text = order.totalMoney.ToString();
            userPhone.Text = order.userPhone;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops both timers so neither keeps ticking or polling after the window is unloaded.
            countTimer?.Stop();
            checkPayTimer?.Stop();
        }

        /// <summary>
        /// 设置模态窗口
        /// </summary>
        /// <returns></returns>
        public new void Show()
        {
            // Wraps the declared 900 by 700 content in an owner-sized grid with a dimmed backdrop,
            // giving a modal look. The content is pinned to the declared Width and Height before
            // the window itself is resized to the owner. Because this Show hides Window.Show with
            // new, only calls made through an BramedexDrugPayWindow-typed reference get the
            // overlay.
            var container = Content as FrameworkElement;
            container.Width = Width;
            container.Height = Height;
            // Falls back to the application's main window when no owner was set.
            Owner = Owner ?? Application.Current.MainWindow;

            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            Border back = new Border();
            back.Width = Owner.ActualWidth;
            back.Height = Owner.ActualHeight;
            back.Background = Brushes.Black;
            back.Opacity = 0.3;
            // Tapping anywhere on the dimmed backdrop closes the window.
            back.MouseUp += (s, e) => Close();

            // The original content must stop being the window's logical child before it can be
            // added to the new grid.
            RemoveLogicalChild(container);

            Grid children = new Grid();
            // The backdrop is added first so the content sits above it.
            children.Children.Add(back);
            children.Children.Add(container);
            Content = children;
            base.Show();
        }

        /// <summary>
        /// 下单并获取Url
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void submit_Click(object sender, RoutedEventArgs e)
        {
            // Builds the order request from the passed-in order, adds store and mode data, places
            // the order, then asks for payment links. Every failure path returns before the
            // countdown starts, so the submit button stays visible for another try.
            AddPrescriptionOrder addParam = new AddPrescriptionOrder();
            orderResponse = new PrescriptionOrder();
            addParam.businessId = order.ConsultId;
            addParam.UUId = order.uuid;
            addParam.DrugAmount = order.drugCount.ToString();
            addParam.TotalMoney = order.drugPrice.ToString();
            addParam.PayDrugType = order.payDrugType;
            addParam.UnPayDrugTupe = order.unPayDrugType;
            storeID _strID = new storeID();
            // A nonzero return, a null result or an empty orgId stops the submit with only a log
            // entry and no prompt.
            int rtv = APPMWebService.GetInstance().GetTJStoreId(ref _strID);
            if (rtv != 0 || _strID == null || string.IsNullOrEmpty(_strID.orgId))
            {
                App.OSSLog.Error("获取药店id失败");
                return;
            }
            // Delivery mode needs only the store id; pickup mode also looks up the store's details
            // so its orgCode can be sent as depCode.
            if (logcalType == 4)
            {
                if (string.IsNullOrEmpty(userAddr.Text.Trim()))
                {
                    MainWindow.kPromptBox.SetPromptText("收货人地址不能为空");
                    return;
                }
                addParam.orgId = _strID.orgId;

            }
            else if (logcalType == 3)
            {
                OrgInfoParam param1 = new OrgInfoParam()
                {
                    method = "getOrgDetail",
                    service = "appConsultService"
                };
                param1.orgId = _strID.orgId;
                OrgInfoResponse response1 = new OrgInfoResponse();
                try
                {
                    BrameDexWebService.GetInstance().GetData1(param1, ref response1);
                }
                catch (Exception ex)
                {
                    App.OSSLog.Error("药品支付，获取orgCode失败," + ex.Message);
                    MainWindow.kPromptBox.SetPromptText("获取数据失败");
                    return;
                }

                // Anything other than the literal result success counts as failure.
                if (response1 == null || response1.result != "success")
                {
                    App.OSSLog.Error("药品支付，获取orgCode失败 BramedexDrugPayWindow.xaml.cs  submit_click");
                    MainWindow.kPromptBox.SetPromptText("获取数据失败");
                    return;
                }

                //获取机构OrgCode
                addParam.depCode = response1.orgInfos.orgCode;
                addParam.orgId = _strID.orgId;
            }

            addParam.logcalType = logcalType.ToString();
            addParam.addr = userAddr.Text.Trim();
            addParam.VDeviceNumber = order.VDeviceNumber;
            addParam.phone = userPhone.Text.Replace(" ", "");
            rtv = BrameDexWebService.GetInstance().AddPrescriptionsOrder(addParam, ref orderResponse);
            try
            {
                // Indexing into payWayCode and payNum below throws if the reply holds too few
                // entries; the catch at the end turns that into the generic submit-failed prompt.
                if (rtv == 0 && orderResponse != null && orderResponse.result == "success")
                {
                    courierPrice.Text = orderResponse.data.deliverMoney.ToString();
                    GetPrescriptionPayUrl param2 = new GetPrescriptionPayUrl();
                    List<string> ccPayInfoToMobile = new List<string>();

                    // Local count of payment links to request, separate from the countdown field.
                    // An amount of zero or less needs one free link; otherwise one link is needed
                    // for each of the two methods.
                    int count = 0;
                    if (orderResponse.data.amount <= 0)
                    {
                        count = 1;
                    }
                    else
                    {
                        count = 2;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        //获取支付Url
                        PrescriptionPayUrl response2 = new PrescriptionPayUrl();

                        // With two links, the method code comes from the reply at the same index
                        // as payNum; the free case uses payNum[0] with the code free.
                        if (count == 2)
                            param2.payWayCode = orderResponse.data.payWayCode[i];
                        else
                            param2.payWayCode = "free";
                        param2.transSrcType = orderResponse.data.transSrcType;
                        param2.transSrc = orderResponse.data.transSrc;
                        param2.payNum = orderResponse.data.payNum[i];
                        param2.amount = orderResponse.data.amount.ToString();
                        param2.subject = orderResponse.data.subject;
                        param2.body = orderResponse.data.body;
                        rtv = BrameDexWebService.GetInstance().GetPrescriptionPayUrl(param2, ref response2);

                        // A missing or unsuccessful link aborts the whole submit, even if the
                        // first method's QR code was already drawn.
                        if (response2 == null || response2.result != "success" || string.IsNullOrEmpty(response2.url))
                        {
                            App.OSSLog.Error("药品支付，获取支付Url失败 BramedexDrugPayWindow.xaml.cs  submit_click");
                            return;
                        }

                        // The free case means nothing is left to pay, so the success window is
                        // shown and this window closes without starting either timer.
                        if (count != 2)
                        {
                            //已支付完成，跳转支付成功窗口
                            BrameDexPaySuccessWindow window = new BrameDexPaySuccessWindow();
                            window.Show();
                            Close();
                            return;
                        }
                        else
                        {
                            urlResponses[i] = response2;

                            //获取图片
                            var path = System.AppDomain.CurrentDomain.BaseDirectory;
                            path = path.Substring(0, path.LastIndexOf("\\"));
                            path = path.Substring(0, path.LastIndexOf("\\"));
                            path = path.Substring(0, path.LastIndexOf("\\"));

                            // The method code decides which Image gets the QR code built from the
                            // returned URL and that method's icon; the sizes 165 and 150 match the
                            // two Image elements.
                            if (param2.payWayCode == "zfbwap")
                            {
                                //生成二维码
                                BitmapImage bimp = new BitmapImage(new Uri("pack://application:,,,/BrameDex/Image/zhifubao1.png", UriKind.RelativeOrAbsolute));

                                using (System.Drawing.Image image = BrameDexWebService.BitmapImage2Bitmap(bimp))
                                {
                                    zhiFuBao.Source = QrcodeHelper.CreateIconQrcode(urlResponses[i].url, image, 165, 165);
                                }



                            }
                            if (param2.payWayCode == "wxsmzf")
                            {
                                //生成二维码
                                BitmapImage bimp = new BitmapImage(new Uri("pack://application:,,,/Home/Image/wx_pay.png", UriKind.RelativeOrAbsolute));

                                using (System.Drawing.Image image = BrameDexWebService.BitmapImage2Bitmap(bimp))
                                {
                                    weiXin.Source = QrcodeHelper.CreateIconQrcode(urlResponses[i].url, image, 150, 150);
                                }

                            }
                        }
                    }
                    // Polling starts only after the payment links are in hand, since Ckeck needs
                    // orderResponse.data.transSrc.
                    checkPayTimer.Start();

                }
                else
                {
                    // A failed order logs the return code and whatever parts of the reply exist,
                    // checking each against null first.
                    MainWindow.kPromptBox.SetPromptText("提交订单失败");
                    App.OSSLog.Error("提交订单失败");
                    App.OSSLog.Error("@rtv" + rtv);
                    App.OSSLog.Error("@orderResponse");
                    if (orderResponse != null)
                    {
                        if (orderResponse.info != null)
                            App.OSSLog.Error("@orderResponse" + orderResponse.info);
                        else
                            App.OSSLog.Error("@orderResponse.info=null");
                        App.OSSLog.Error("@orderResponse.result=" + orderResponse.result);
                    }
                    else
                        App.OSSLog.Error("@orderResponse=null");
                    return;
                }
            }
            catch (Exception ex)
            {
                App.OSSLog.Error("药品支付，提交订单失败 BramedexDrugPayWindow.xaml.cs 319行" + ex.Message);
                MainWindow.kPromptBox.SetPromptText("提交订单失败");
                return;
            }

            // Reached only after a paid order's QR codes are shown. Submit is hidden so it can't
            // be clicked again, and the idle countdown begins.
            submit.Visibility = Visibility.Hidden;
            countDown.Visibility = Visibility.Visible;
            countTimer.Start();
        }

        /// <summary>
        /// 配送到家
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void border2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Switches to delivery mode. It highlights this option with the colours the XAML gives
            // the pickup option by default, shows the address field and recomputes submit, which
            // now requires an address.
            border1.Background = new SolidColorBrush()
            {
                Color = Color.FromRgb(255, 255, 255)
            };
            border2.Background = new SolidColorBrush()
            {
                Color = Color.FromRgb(55, 149, 249)
            };
            goToPharmacy.Foreground = new SolidColorBrush()
            {
                Color = Color.FromRgb(0, 0, 0)
            };
            drugToHome.Foreground = new SolidColorBrush()
            {
                Color = Color.FromRgb(255, 255, 255)
            };
            userAddr.Visibility = Visibility.Visible;
            userAddrTextBlock.Visibility = Visibility.Visible;
            userAddrRectangle.Visibility = Visibility.Visible;
            logcalType = 4;
            if (CheckPhone() && !string.IsNullOrEmpty(userName.Text.Trim()) && !string.IsNullOrEmpty(userAddr.Text.Trim()))
                submit.IsEnabled = true;
            else
                submit.IsEnabled = false;
        }

        /// <summary>
        /// 去药房自取
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void border1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Switches back to pickup mode and hides the address field; submit then needs only a
            // valid phone and a name, though any address typed earlier is still sent in the
            // request.
            border1.Background = new SolidColorBrush()
            {
                Color = Color.FromRgb(55, 149, 249)
            };
            border2.Background = new SolidColorBrush()
            {
                Color = Color.FromRgb(255, 255, 255)
            };
            goToPharmacy.Foreground = new SolidColorBrush()
            {
                Color = Color.FromRgb(255, 255, 255)
            };
            drugToHome.Foreground = new SolidColorBrush()
            {
                Color = Color.FromRgb(0, 0, 0)
            };
            userAddr.Visibility = Visibility.Hidden;
            userAddrTextBlock.Visibility = Visibility.Hidden;
            userAddrRectangle.Visibility = Visibility.Hidden;
            logcalType = 3;
            if (CheckPhone() && !string.IsNullOrEmpty(userName.Text.Trim()))
                submit.IsEnabled = true;
            else
                submit.IsEnabled = false;
        }
    }
}
