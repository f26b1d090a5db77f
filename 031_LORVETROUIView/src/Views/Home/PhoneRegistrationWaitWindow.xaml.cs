/*
 * Shows a waiting window over a dimmed, non-clickable mask that covers the owner window. The
 * window has an optional countdown display and a cancel button. Clicking cancel runs
 * CancleBtnClickCallBack, logs any exception it throws, and then always closes the window. When
 * the window unloads, the countdown is hidden and cleared.
 */
using SyreTia.Log;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.Home
{
    /// <summary>
    /// 可以点击返回按钮的等待窗
    /// </summary>
    public partial class PhoneRegistrationWaitWindow : Window
    {
        /// <summary>
        /// 取消按钮点击回调事件
        /// </summary>
        public Action CancleBtnClickCallBack;

       
        public PhoneRegistrationWaitWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 重写show方法，使用蒙版
        /// </summary>
        public new void Show()
        {
            // The original content keeps its size while the window is stretched to the owner or
            // maximized. This assumes Content is a FrameworkElement.
            FrameworkElement content = this.Content as FrameworkElement;
            content.Width = this.Width;
            content.Height = this.Height;
            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState != WindowState.Maximized)
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }
            else
            {
                this.WindowState = WindowState.Maximized;
            }

            // The mask has no click handler here, so only the cancel button dismisses the window.
            var background = new Border()
            {
                Width = Owner.ActualWidth,
                Height = Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3
            };

            // The content is detached before being re-parented above the mask inside a new grid,
            // and each call adds another wrapping layer.
            this.RemoveLogicalChild(content);
            Grid newPanel = new Grid();
            newPanel.Children.Add(background);
            newPanel.Children.Add(content);
            this.Content = newPanel;
            // The window is made visible directly instead of calling Window.Show.
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 取消按钮点击事件.
        /// </summary>
        /// <param name="sender">按钮对象.</param>
        /// <param name="e">参数.</param>
        private void cancleBtn_Click(object sender, RoutedEventArgs e)
        {
            if (null != CancleBtnClickCallBack)
            {
                // An exception from the callback is logged as an error under this class name and
                // the method name, and does not stop the window from closing.
                try
                {
                    CancleBtnClickCallBack();
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog(typeof(PhoneRegistrationWaitWindow).ToString() + " cancleBtn_Click", ex, PelveNoTypeEnum.Error);
                }
            }
            Close();
        }

        /// <summary>
        /// 显示倒计时
        /// </summary>
        /// <param name="countDownNumber"></param>
        public void ShowCountDown(string countDownNumber)
        {
            // The text is shown as given; the caller supplies each countdown value.
            countDownText.Text = countDownNumber;
            countDownArea.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 关闭小窗口时，隐藏倒计时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // The countdown area is hidden but keeps its layout space, and it stays hidden until
            // ShowCountDown is called again.
            countDownArea.Visibility = Visibility.Hidden;
            countDownText.Text = "";
        }
    }
}
