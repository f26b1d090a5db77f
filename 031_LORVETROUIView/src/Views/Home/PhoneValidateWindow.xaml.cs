/*
 * Collects a mobile number through an on-screen keypad, in a modal window that dims its owner.
 * GetPhone shows the window and returns the digits only after a submit; submit_Click also passes
 * them to InputCallBack before closing. numInput_Click groups the digits as 3, 4 and 4, and
 * tbx_phone_TextChanged enables submit only for an 11-digit number that RegexDeal.CheckPhoneNo
 * accepts.
 */
using SyreTia.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.Home
{
    /// <summary>
    /// PhoneValidateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneValidateWindow : Window, IComponentConnector
    {
        private bool isFirst = true;

        /// <summary>
        /// Set only by submit_Click, and cleared by GetPhone before showing. A close by the close
        /// button, by an overlay click or in any other way leaves it false, so GetPhone returns an
        /// empty string.
        /// </summary>
        private bool isConfirmed = false;

        public Action<string> InputCallBack;
        public PhoneValidateWindow()
        {
            InitializeComponent();
        }

        public new bool? ShowDialog()
        {
            if (this.isFirst)
            {
                this.isFirst = false;
                //变灰
                FrameworkElement ft = this.Content as FrameworkElement;
                ft.Width = this.Width;
                ft.Height = this.Height;
                // Falls back to the application's main window when no owner was set, because the
                // sizing below reads the owner's state and actual size.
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
                Border b = new Border();
                b.Width = this.Owner.ActualWidth;
                b.Height = this.Owner.ActualHeight;
                b.Background = Brushes.Black;
                b.Opacity = 0.3;
                b.MouseUp += (s, e) =>
                {
                    this.Close();
                };
                // An element can have only one logical parent, so ft is detached from the window
                // before it is added to the new grid.
                this.RemoveLogicalChild(ft);
                // The border goes in first so it sits beneath the content. Clicking the dimmed
                // area outside the content closes the window without confirming.
                Grid grid = new Grid();
                grid.Children.Add(b);
                grid.Children.Add(ft);
                this.Content = grid;
            }
            else
            {
                this.IsEnabled = true;
                this.Visibility = Visibility.Visible;

            }
            return base.ShowDialog();
        }

        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            Button btn = e.Source as Button;
            if ((string)btn.Content == "确定")
            {
                return;
            }
            // A font size other than 30 means the box holds no typed input yet. The first key
            // press switches it to black 30-point text and clears it, then applies the key.
            if (tbx_phone.FontSize != 30)
            {
                this.tbx_phone.Foreground = Brushes.Black;
                this.tbx_phone.FontSize = 30;
                this.tbx_phone.Clear();
            }
            if ((string)btn.Content == "清空")
            {
                this.tbx_phone.Clear();
            }
            else if ((string)btn.Content == "删除")
            {
                // Trailing spaces are trimmed first, so delete always removes a digit: "138 1234 "
                // becomes "138 1234", then "138 123".
                tbx_phone.Text = tbx_phone.Text.TrimEnd(' ');
                if (this.tbx_phone.Text.Length > 0)
                {
                    tbx_phone.Text = tbx_phone.Text.Remove(tbx_phone.Text.Length - 1, 1);
                }
            }
            else
            {
                //最长11位
                if (this.tbx_phone.Text.Replace(" ", "").Length > 10)
                {
                    return;
                }
                this.tbx_phone.AppendText((string)btn.Content);


                // A space follows the 3rd and 7th digit. Typing 1, 3, 8 gives "138 ", and four
                // more digits give "138 1234 ". The check above stops input at 11 digits.
                if (this.tbx_phone.Text.Replace(" ", "").Length == 3 || this.tbx_phone.Text.Replace(" ", "").Length == 7)
                {
                    this.tbx_phone.AppendText(" ");
                }
            }
        }

        void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        void submit_Click(object sender, RoutedEventArgs e)
        {
            string phone = this.tbx_phone.Text.Replace(" ", "");
            this.isConfirmed = true;
            if (this.InputCallBack != null)
            {
                this.InputCallBack(phone);
            }
            this.Close();
        }

        private void tbx_phone_TextChanged(object sender, TextChangedEventArgs e)
        {
            string phone = this.tbx_phone.Text.Replace(" ", "");
            // Runs on every change, including clears and deletes, so submit turns off again as
            // soon as fewer than 11 digits remain.
            if (phone.Length == 11 && RegexDeal.CheckPhoneNo(phone))
            {
                this.submit.IsEnabled = true;
            }
            else
            {
                this.submit.IsEnabled = false;
            }
        }

        public string GetPhone()
        {
            this.isConfirmed = false;
            this.ShowDialog();
            if (!this.isConfirmed)
            {
                return string.Empty;
            }
            return this.tbx_phone.Text.Replace(" ", "");
        }
    }

}
