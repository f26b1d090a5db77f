/*
 * Collects a phone number and an optional coupon code for a consultation booking and submits the
 * booking through BrameDexWebService. It then routes to payment or straight to a success window.
 * One on-screen keypad feeds whichever of the two text boxes last got focus, tracked by isPhone.
 * The coupon box can also be filled from an AnswerInput popup opened by clicking it. The booking
 * data comes from the BrameDexReserveConsultVM set as DataContext.
 */
using JalriNix.BrameDex.Common;
using JalriNix.BrameDex.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JalriNix.BrameDex
{
    /// <summary>
    /// Interaction logic for BrameDexReserveConsultWindow.xaml
    /// </summary>
    public partial class BrameDexReserveConsultWindow : Window
    {
        private string phone;
        private bool isPhone;
        public BrameDexReserveConsultWindow()
        {
            this.InitializeComponent();
            this.ticket.PreviewMouseLeftButtonDown += InputTicket;
        }
        
        /// <summary>
        /// Hides Window.ShowDialog, so the dimmed overlay covering the owner is built only when
        /// called through this type. The content is detached before being placed in the grid
        /// because it cannot have two logical parents.
        /// </summary>
        public bool? ShowDialog()
        {
            FrameworkElement win = this.Content as FrameworkElement;
            win.Width = this.Width;
            win.Height = this.Height;
            this.Owner = this.Owner ?? App.Current.MainWindow;
            if (this.Owner.WindowState == WindowState.Maximized)
                this.WindowState = WindowState.Maximized;
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }
            Border border = new Border();
            border.Width = this.Owner.ActualWidth;
            border.Height = this.Owner.ActualHeight;
            border.Background = Brushes.Black;
            border.Opacity = 0.3;
            border.MouseUp += (s, e) => this.Close();

            this.RemoveLogicalChild(win);
            Grid gr = new Grid();
            gr.Children.Add(border);
            gr.Children.Add(win);
            this.Content = gr;
            return base.ShowDialog();
        }

        /// <summary>
        /// Taken from the proxy's shared instance when the window is created. InputTicket creates a
        /// new one only if that was null.
        /// </summary>
        AnswerCtl.AnswerInput input = LORVETRO.UI.View.AnswerInputProxy.Instance.InputFrom;
        /// <summary>
        /// 输入劵号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputTicket(object sender, MouseButtonEventArgs e)
        {
            if (input == null) input = new AnswerCtl.AnswerInput();
            input.TopMost = true;
            input.InitViewParas("请输入优惠券",0,"");

            // Whatever text the popup reports back replaces the coupon box contents.
            ticket.Text = input.GetResultText();
        }
        
        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            // isPhone starts true from Window_Loaded and is flipped by the two GotFocus handlers,
            // so keys go to the box focused last.
            TextBox tbx;
            if (isPhone)
                 tbx = tbx_phone;
            else tbx = ticket;
            Button src = e.Source as Button;
            if ((string)src.Content == "确定")
            {
                return;
            }
                // Only this reset block is guarded by isPhone, so in coupon mode the box is never
                // cleared or restyled on the first key.
                if (isPhone)
                if (tbx.FontSize != 30)
                {
                    tbx.Foreground = Brushes.Black;
                    tbx.FontSize = 30;
                    tbx.Clear();
                }
                if ((string)src.Content == "清空")
                {
                    tbx.Clear();
                }
                else if ((string)src.Content == "删除")
                {
                    // Separator handling is phone-only. The coupon box is not trimmed, has no
                    // length cap and gets no spaces.
                    if (isPhone)
                        tbx.Text = tbx.Text.TrimEnd(' ');
                    if (tbx.Text.Length > 0)
                        tbx.Text = tbx.Text.Remove(tbx.Text.Length - 1, 1);
                }
                else
                {
                    // In phone mode at most 11 digits are accepted, with a space after the 3rd and
                    // 7th, as in "123 4567 8901".
                    if (tbx.Text.Replace(" ", "").Length > 10) if (isPhone) return;
                    tbx.AppendText((string)src.Content);
                    if (tbx.Text.Replace(" ", "").Length == 3 || tbx.Text.Replace(" ", "").Length == 7)
                        if (isPhone)
                            tbx.AppendText(" ");
                }
               
                // Applies to whichever box is active. Text longer than 15 characters switches it
                // to right-to-left flow, and shorter text returns it to left-to-right.
                if (tbx.Text.Length > 15)
                    tbx.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                else
                    tbx.FlowDirection = System.Windows.FlowDirection.LeftToRight;
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            BrameDexOrderInfo orderInfo = new BrameDexOrderInfo();
            string date = "";
            BrameDexReserveConsultVM vm ;
            try 
            {
            // A DataContext of another type, or a missing item1, throws here. The error is logged
            // and nothing is submitted.
            vm = this.DataContext as BrameDexReserveConsultVM;
            // The slot text joins the date, the weekday and a half-day label: morning when
            // AMChecked is 2, afternoon otherwise.
            date = vm.item1.ScheduleDate+"  "+vm.item1.Week+"  "+(vm.item1.AMChecked == 2? "上午":"下午");
            }catch(Exception ex)
            {
                App.OSSLog.Error("@vm"+ex.Message);
                return;
            }
            int rtv = -1;
            try 
            {
                if (vm.Coupon == null)
                    vm.Coupon = "";
                // On success AddConsult returns 0 and fills orderInfo through the ref parameter,
                // and its Price decides whether payment follows.
                rtv = BrameDexWebService.GetInstance().AddConsult(vm.userId, vm.Phone, vm.Coupon, vm.data, date, vm?.tibetanDoctor, ref orderInfo);
            }
            catch (Exception ex) { 
                // Any exception logs every submitted value and shows the generic failure prompt.
                App.OSSLog.Error("提交青禾预约咨询订单失败" + ex.Message);
                App.OSSLog.Error("@rtv"+rtv);
                App.OSSLog.Error("@vm.userId" + vm.userId);
                App.OSSLog.Error("@vm.Phone" + vm.Phone);
                App.OSSLog.Error("@vm.Coupon" + vm.Coupon);
                App.OSSLog.Error("@vm.data" + vm.data);
                App.OSSLog.Error("@date" + date);
                MainWindow.kPromptBox.SetPromptText("预约失败"); return; }
            if (rtv != 0)
            {
                App.OSSLog.Error("@rtv" + rtv);
                // Codes -41 to -45 are coupon rejections and -46 is a fully booked doctor, each
                // with its own prompt. Any other non-zero code gets the generic failure text.
                if (rtv == -41)
                    MainWindow.kPromptBox.SetPromptText("该优惠券不存在");
                else if (rtv == -42)
                    MainWindow.kPromptBox.SetPromptText("优惠劵已失效");
                else if (rtv == -43)
                    MainWindow.kPromptBox.SetPromptText("优惠劵已占用，请30分钟后再预约");
                else if (rtv == -44)
                    MainWindow.kPromptBox.SetPromptText("优惠劵已使用");
                else if (rtv == -45)
                    MainWindow.kPromptBox.SetPromptText("优惠劵已过期");
                else if (rtv == -46)
                    MainWindow.kPromptBox.SetPromptText("该医生预约已满!");
                else
                    MainWindow.kPromptBox.SetPromptText("预约失败");
                return;
            }
            // This window is closed before the follow-up dialog is shown.
            this.Close();

            // Only a positive price goes through PayWindow; otherwise the success window is shown
            // directly.
            if (orderInfo.Price > 0)
            {
                // PayWindow's view model receives the doctor and the order returned by AddConsult.
                // A false dialog result shows the payment-failure prompt, and true shows the
                // success window.
                PayWindow payWindow = new PayWindow();
                BrameDexReserveConsultPayVM payVM = payWindow.DataContext as BrameDexReserveConsultPayVM;
                payVM.TibetanDoctor = vm.tibetanDoctor;
                payVM.OrderInfo = orderInfo;
                bool bl = (bool)payWindow.ShowDialog();
                if(!bl)
                     MainWindow.kPromptBox.SetPromptText("支付失败");
                else
                {
                    FamousDoctor.PaySuccessWindow successWindow = new FamousDoctor.PaySuccessWindow();
                    successWindow.ShowDialog();
                }
            }
            else//0元挂号
            {
                 FamousDoctor.PaySuccessWindow successWindow = new FamousDoctor.PaySuccessWindow();
                    successWindow.ShowDialog();
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            BrameDexReserveConsultVM vm = this.DataContext as BrameDexReserveConsultVM;
            vm.Data = null;
        }

        private void tbx_phone_GotFocus(object sender, RoutedEventArgs e)
        {
            isPhone = true;
        }

        private void ticket_GotFocus(object sender, RoutedEventArgs e)
        {
            isPhone = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            isPhone = true;
        }
    }
}
