/*
 * Collects a schedule slot and phone number for booking a consultation with the doctor set on its
 * view model, then submits the order to the web service. A messenger registration switches between
 * the schedule panel and the instructions panel. After a successful submission the window closes.
 * Depending on the returned price, it then either confirms the booking directly or opens PayWindow
 * with an order built from the response, including a QR code. Known error codes set text on the
 * shared prompt box, and the window stays open.
 */
using static JalriNix.APPMWebService;
using JalriNix.Common;
using JalriNix.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;

namespace JalriNix.FamousDoctor
{
    /// <summary>
    /// ReserveConsultWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReserveConsultWindow : Window
    {
        private string phone = string.Empty;
        public ReserveConsultWindow()
        {
            InitializeComponent();

            // The payload chooses the visible panel: true shows the schedule times and hides the
            // instructions, and false does the reverse.
            Messenger.Default.Register<bool>(this, "FamousDoctorScheduleChecked", (b) =>
            {
                if (b)
                {
                    DoctorSchedulesTime.Visibility = Visibility.Visible;
                    DerectionForUse.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DoctorSchedulesTime.Visibility = Visibility.Collapsed;
                    DerectionForUse.Visibility = Visibility.Visible;
                }
            });
            // Removes the registration so the static messenger stops calling into a closed window.
            this.Closed += (s, e) => Messenger.Default.Unregister(this);
        }
        /// <summary>
        /// Same keypad logic as the phone check window. Font size 30 means normal entry, input
        /// stops at 11 digits, and spaces follow the 3rd and 7th digits.
        /// </summary>
        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            Button btn = e.Source as Button;
            if ((string)btn.Content == "确定")
            {

            }
            else
            {
                if (tbx_phone.FontSize != 30)
                {
                    tbx_phone.Foreground = Brushes.Black;
                    tbx_phone.FontSize = 30;
                    tbx_phone.Clear();
                }

                if ((string)btn.Content == "清空")
                {
                    tbx_phone.Clear();
                }
                else if ((string)btn.Content == "删除")
                {
                    tbx_phone.Text = tbx_phone.Text.TrimEnd(' ');
                    if (tbx_phone.Text.Length > 0) tbx_phone.Text = tbx_phone.Text.Remove(tbx_phone.Text.Length - 1, 1);
                }
                else
                {
                    if (tbx_phone.Text.Replace(" ", "").Length > 10) return;
                    tbx_phone.AppendText((string)btn.Content);
                    if (tbx_phone.Text.Replace(" ", "").Length == 3 || tbx_phone.Text.Replace(" ", "").Length == 7) tbx_phone.AppendText(" ");
                }


            }
        }

        public new bool? ShowDialog()
        {
            FrameworkElement content = this.Content as FrameworkElement;
            content.Width = this.Width;
            content.Height = this.Height;
            Owner = Owner ?? System.Windows.Application.Current.MainWindow;

            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            Border border = new Border();
            border.Width = Owner.ActualWidth;
            border.Height = Owner.ActualHeight;
            border.Background = Brushes.Black;
            border.Opacity = 0.3;
            // A click on the backdrop closes the window without submitting.
            border.MouseUp += new MouseButtonEventHandler((s, e) => this.Close());
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(content);
            Content = grid;
            return base.ShowDialog();
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            SubmitReserveConsultOrderRsp rsp = new SubmitReserveConsultOrderRsp();
            ReserveConsultVM vm = DataContext as ReserveConsultVM;

            // Reads everything from the view model: the slot date, AM or PM from AMChecked, the
            // phone and the doctor's account. The caller must have set FamousDoctor before
            // showing.
            int ret = APPMWebService.GetInstance().SubmitReserveConsultOrder(vm.ScheduledData.ScheduleDateLong, vm.ScheduledData.AMChecked ? "AM" : "PM", vm.Phone, vm.FamousDoctor.account, ref rsp);
            // A null response counts as failure even when the code is 0.
            if (ret != 0 || rsp == null)
            {
                App.OSSLog.Error(string.Format("提交预约订单失败,{0}", ret));
                // Only these four codes get prompt text; any other failure is just logged. In
                // every failure case the window stays open.
                if (ret == -56)
                {
                    MainWindow.kPromptBox.SetPromptText("手机号码不合法");
                }
                else if (ret == -58)
                {
                    MainWindow.kPromptBox.SetPromptText("排班不存在");
                }
                else if (ret == -61)
                {
                    MainWindow.kPromptBox.SetPromptText("已存在有效的预约");
                }
                else if (ret == -59)
                {
                    MainWindow.kPromptBox.SetPromptText("排班已满");
                }

                return;
            }

            // Closed before the follow-up window opens, so that window is modal on its own with no
            // booking window behind it.
            Close();
            // A zero price needs no payment, so the success window opens directly.
            if (rsp.price == 0)
            {
                //提示挂号成功
                var sw = new PaySuccessWindow();
                sw.ShowDialog();
            }
            else
            {
                //打开支付二维码
                var pw = new PayWindow();
                var pwvm = pw.DataContext as ReserveConsultPayVM;
                pwvm.FamousDoctor = vm.FamousDoctor;
                OrderInfo orderInfo = new OrderInfo();
                // The payment URL is rendered as a 187 by 187 QR image for the pay view.
                orderInfo.CodeUrl = QrcodeHelper.CreateQrCode(rsp.codeUrl, 187, 187);
                // Joins the date, the week text and the morning or afternoon label chosen by
                // AMChecked, separated by two spaces each.
                orderInfo.ApptDate = rsp.apptDate + "  " + vm.ScheduledData.Week + "  " + (vm.ScheduledData.AMChecked ? "上午" : "下午");
                orderInfo.Price = rsp.price;
                orderInfo.TransNo = rsp.transNo;
                orderInfo.Phone = rsp.phone;
                // PayWindow compares the second '|' field of each socket message with this ID to
                // detect payment.
                orderInfo.ID = rsp.id;
                orderInfo.ScheduleID = rsp.scheduleId;
                pwvm.OrderInfo = orderInfo;
                pw.ShowDialog();
            }
        }
    }
}
