/*
 * Shows a phone-number entry dialog as a dimmed overlay over its owner window and drives its
 * on-screen keypad. Other code reaches it only through the default messenger, with three kinds of
 * message: error text for the shared prompt box, error text shown inside the phone box, and a
 * close request that carries the dialog result. The phone box's font size doubles as a mode flag.
 * At 18 an error message is showing, and at 30 digits are being typed, so the first key press
 * after an error wipes the error.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalriNix.BrameDex
{
    /// <summary>
    /// Interaction logic for BrameDexPhoneValidateWindow.xaml
    /// </summary>
    public partial class BrameDexPhoneValidateWindow : Window
    {
        public BrameDexPhoneValidateWindow()
        {
            this.InitializeComponent();
            Messenger.Default.Register<string>(this, "showValidateErr", ShowValidateErr);
            Messenger.Default.Register<string>(this, "showPhoneErr", DisplayErr);
            Messenger.Default.Register<bool>(this, "closeWindow", CloseWindow);
            // The three registrations are removed when the window closes, so later messages with
            // these tokens no longer reach a closed window.
            this.Closed += (s, e) => Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Hides Window.ShowDialog rather than overriding it, so the overlay is built only when the
        /// method is called through this type. The content keeps the window's designed size while
        /// the window itself is stretched to cover the owner.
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
            // Clicking the dimmed area outside the dialog closes it.
            border.MouseUp += (s, e) => this.Close();

            // The content must be detached from the window before it can be added to the grid,
            // because an element can have only one logical parent.
            this.RemoveLogicalChild(win);
            Grid gr = new Grid();
            gr.Children.Add(border);
            gr.Children.Add(win);
            this.Content = gr;

            return base.ShowDialog();
        }

        public void ShowValidateErr(string msg)
        {
            MainWindow.kPromptBox.SetPromptText(msg);
        }

        #region  event
        
        private void DisplayErr(string err)
        {
            tbx_phone.Text = err;
            if (tbx_phone.FontSize != 18)
            {
                tbx_phone.FontSize = 18;
                tbx_phone.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x5f, 0x5a));
            }
        }

        private void CloseWindow(bool result)
        {
            try
            {
                // Setting DialogResult throws when the window was not opened as a dialog. The
                // exception is swallowed and the window is closed either way.
                this.DialogResult = result;
            }
            catch (Exception)
            {
            }
            finally 
            {
                this.Close();
            }
        }

        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            Button src = e.Source as Button;
            if ((string)src.Content == "确定")
            {
                return;
            }
            // A font size other than 30 means an error from DisplayErr is showing, so the box is
            // restored to typing style and emptied first.
            if (tbx_phone.FontSize != 30)
            {
                tbx_phone.Foreground = Brushes.Black;
                tbx_phone.FontSize = 30;
                tbx_phone.Clear();
            }
            if ((string)src.Content == "清空")
            {
                tbx_phone.Clear();
            }
            else if ((string)src.Content == "删除")
            {
                // Trailing spaces are dropped first so that the delete key removes a digit and not
                // an inserted separator: "123 " becomes "123", then "12".
                tbx_phone.Text = tbx_phone.Text.TrimEnd(' ');
                if (tbx_phone.Text.Length > 0)
                    tbx_phone.Text = tbx_phone.Text.Remove(tbx_phone.Text.Length - 1, 1);
            }
            else
            {
                // Input is capped at 11 digits, and a space follows the 3rd and 7th digit, giving
                // "123 4567 8901".
                if (tbx_phone.Text.Replace(" ", "").Length > 10) return;
                tbx_phone.AppendText((string)src.Content);
                if(tbx_phone.Text.Replace(" ", "").Length == 3 || tbx_phone.Text.Replace(" ","").Length == 7)
                    tbx_phone.AppendText(" ");
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window also closes it.
            DialogResult = false;
        }

        #endregion
    }
}
