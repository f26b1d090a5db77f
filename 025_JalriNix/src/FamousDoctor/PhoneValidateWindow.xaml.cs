/*
 * Asks for a phone number on an on-screen keypad and checks with the web service that a
 * consultation is booked for it with the given doctor. Success sets DialogResult true and stores
 * the returned ticket ID in a shared business object. Failure sets it false and, for two known
 * result codes, opens a prompt, one of which offers to book straight away. The input box doubles
 * as the error display, and its font size tells the keypad handler whether it currently holds an
 * error message.
 */
using static JalriNix.APPMWebService;
using SyreTia.Utility;
using DradaRio;
using DradaRio.Business;
using LORVETRO.UI.View.Views.Home;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JalriNix.ViewModel;

namespace JalriNix.FamousDoctor
{
    using PromptWindow = LORVETRO.UI.View.Views.Common.Prompt.PromptWindow;
    /// <summary>
    /// PhoneValidateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneValidateWindow : Window
    {
        /// <summary>
        /// Static pass-through to the shared business singleton, so readers there see the ticket
        /// from the last successful check.
        /// </summary>
        public static long TicketID
        {
            get
            {
                return FamousDoctorBusiDmn.Instance.TicketID;
            }
            set
            {
                FamousDoctorBusiDmn.Instance.TicketID = value;
            }
        }

        string phone;
        string account;
        DradaRio.FamousDoctor doctor;
        ReserveConsultWindow reserveConsultWindow;
        public PhoneValidateWindow(DradaRio.FamousDoctor theDoctor)
        {
            InitializeComponent();

            // The doctor's account goes to PrepareConsult; the doctor itself is kept for the
            // booking window the prompt may open.
            account = theDoctor.account;
            doctor = theDoctor;
            pw = new PromptWindow();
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
            // Clicking the dimmed backdrop closes the window without a DialogResult, which
            // ShowDialog reports as false.
            border.MouseUp += new MouseButtonEventHandler((s, e) => this.Close());
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(content);
            Content = grid;
            return base.ShowDialog();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // The keypad inserts spaces between digit groups, so they are removed before the
            // 11-digit length and format checks.
            phone = tbx_phone.Text.Replace(" ", "");
            if (phone.Length != 11 || !RegexDeal.CheckPhoneNo(phone))
            {
                DisplayErr("请输入正确手机号");
                return;
            }

            


            //验证电话号码
            PrepareConsultRsp result = new PrepareConsultRsp();
            // Returns 0 on success and fills result through ref; any other value is an error code.
            int ret = APPMWebService.GetInstance().PrepareConsult(phone, account, ref result);
            if (ret != 0)
            {
                App.OSSLog.Error(string.Format("预约咨询号码验证失败,{0}", ret));
                // Setting DialogResult on a modal window closes it, so the prompts below appear
                // after this dialog is gone.
                DialogResult = false;

                if(ret == -62)
                {
                    if (pw == null) pw = new PromptWindow();
                    pw.SetPromptText("预约时间还未到!");
                    pw.Show();
                }
                else if(ret == -60)
                {
                    if (pw == null) pw = new PromptWindow();
                    pw.SetPromptText("预约不存在,请先预约!");
                    pw.ShowButton("立即预约", true);
                    // The button handler reuses this window's doctor to open a booking window for
                    // the same doctor.
                    pw.ButtonClickCallBack += () =>
                    {
                        if(doctor != null)
                        {
                            reserveConsultWindow = new ReserveConsultWindow();
                            ReserveConsultVM vm = reserveConsultWindow.DataContext as ReserveConsultVM;
                            vm.FamousDoctor = doctor;
                            reserveConsultWindow.ShowDialog();
                        }
                    };
                    pw.Show();
                }
            }
            else
            {
                DialogResult = true;
                // result.id is kept as the ticket for later steps.
                TicketID = result.id;
            }
        }

        PromptWindow pw;
        private void DisplayErr(string err)
        {
            tbx_phone.Text = err;
            // Font size 18 marks error mode. Color and size are applied only on entering it, and
            // numInput_Click leaves it by checking for a size other than 30.
            if (tbx_phone.FontSize != 18)
            {
                tbx_phone.FontSize = 18;
                tbx_phone.Foreground = new SolidColorBrush(Color.FromRgb(255, 95, 90));
            }
        }

        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            Button btn = e.Source as Button;
            // The confirm key does nothing in this handler.
            if ((string)btn.Content == "确定")
            {

            }
            else
            {
                // Any key pressed while the box shows an error first restores the normal style and
                // wipes the message.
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
                    // Trailing group spaces are trimmed first, so deleting from "138 " gives "13",
                    // removing the space and a digit together.
                    tbx_phone.Text = tbx_phone.Text.TrimEnd(' ');
                    if (tbx_phone.Text.Length > 0) tbx_phone.Text = tbx_phone.Text.Remove(tbx_phone.Text.Length - 1, 1);
                }
                else
                {
                    // Input stops at 11 digits, and a space follows the 3rd and 7th digits, so
                    // typing 13812345678 shows "138 1234 5678".
                    if (tbx_phone.Text.Replace(" ", "").Length > 10) return;
                    tbx_phone.AppendText((string)btn.Content);
                    if (tbx_phone.Text.Replace(" ", "").Length == 3 || tbx_phone.Text.Replace(" ", "").Length == 7) tbx_phone.AppendText(" ");
                }


            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog and makes ShowDialog return false.
            DialogResult = false;
        }
    }
}
