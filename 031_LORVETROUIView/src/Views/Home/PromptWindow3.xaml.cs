/*
 * Shows a prompt message with an optional confirm button and a close button, and can dim the owner
 * behind it. The constructor, SetPromptText, Init, SetBackgroundGrid and the private helpers do
 * their work through a synchronous Invoke on the UI dispatcher, so they can be called from other
 * threads. SetPromptText begins with Init, which clears the text and both callbacks, so
 * ButtonClickCallBack and CloseBtnClickCallBack must be assigned after SetPromptText. The confirm
 * button closes with a true result unless its callback returns false.
 */
using SyreTia.DataDefine;
using SyreTia.Utility;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;


namespace LORVETRO.UI.View.Views.Home
{
    public partial class PromptWindow3 : Window, IComponentConnector
    {
        /// <summary>
        /// Return false to keep the window open after the confirm button is pressed. Null or true
        /// lets it close with a true result.
        /// </summary>
        public Func<bool> ButtonClickCallBack;
        public Action CloseBtnClickCallBack;
        /// <summary>
        /// ShowWindow reads this: false gives a fixed 400 by 280 size, and true follows the owner's
        /// maximized state.
        /// </summary>
        private bool isModal = false;//是否是模态窗口，否则为非模态窗口

        public PromptWindow3()
        {
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                this.InitializeComponent();
                this.Owner = this.Owner ?? Application.Current.MainWindow;
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// ShowWindow时候，必须调用SetPromptText
        /// </summary>
        public void SetPromptText(string promptText, bool isBtnShow = false, string btnText = null, Window theOwner = null, bool isCloseBtnShow = true)
        {
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                // A null or empty prompt leaves the window untouched, including its earlier text
                // and callbacks.
                if (string.IsNullOrEmpty(promptText))
                {
                    return;
                }
                // Clears leftovers from an earlier use before the new text and button state are
                // applied.
                this.Init();

                this.prompt.Text = promptText;
                // The owner changes only when theOwner is given; otherwise the one set in the
                // constructor stays.
                if (theOwner != null)
                {
                    this.Owner = theOwner;
                }
                this.closeBtn.Visibility = isCloseBtnShow ? Visibility.Visible : Visibility.Collapsed;
                this.ShowConfirmBtn(isBtnShow, btnText);
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void ShowConfirmBtn(bool isBtnShow = false, string btnText = null)
        {
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                // btnText is applied only when the button is shown, so a hidden button keeps
                // whatever text Init or an earlier call left.
                if (isBtnShow)
                {
                    this.btn_text.Text = btnText;
                    this.btn.Visibility = Visibility.Visible;
                }
                else
                {
                    this.btn.Visibility = Visibility.Collapsed;
                }
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }


        private void ShowWindow()
        {
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                if (!isModal)
                {
                    this.Width = 400;
                    this.Height = 280;
                }
                else if (this.Owner != null && this.Owner.WindowState == WindowState.Maximized)
                {
                    this.WindowState = System.Windows.WindowState.Maximized;
                }
                else
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                }

                this.Visibility = System.Windows.Visibility.Visible;

            }, System.Windows.Threading.DispatcherPriority.Normal);
        }
        void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clears the prompt and runs the close callback before hiding. Setting DialogResult
            // ends a modal ShowDialog with false.
            this.prompt.Text = "";

            if (this.CloseBtnClickCallBack != null)
            {
                this.CloseBtnClickCallBack();
            }

            this.Visibility = System.Windows.Visibility.Collapsed;
            DialogResult = false;
        }
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // The callback runs first; if it returns false, the text and the window stay as they
            // are.
            if (this.ButtonClickCallBack != null && this.ButtonClickCallBack() == false)
            {
                return;
            }

            this.prompt.Text = "";
            DialogResult = true;
        }

        /// <summary>
        /// 窗口关闭时，进行状态初始化
        /// v2.0从Window_Closing移出来
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Init();
        }

        public void Init()
        {
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                this.btn.Visibility = Visibility.Collapsed;
                this.btn_text.Text = "";
                this.prompt.Text = "";
                this.ButtonClickCallBack = null;
                this.CloseBtnClickCallBack = null;
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Builds the same dimming overlay as SetBackgroundGrid, but on the calling thread and on
        /// each call, and then shows modally. Clicking this overlay does not close the window.
        /// </summary>
        public new bool? ShowDialog()
        {
            //变灰
            FrameworkElement ft = this.Content as FrameworkElement;
            ft.Width = this.Width;
            ft.Height = this.Height;
            this.Owner = this.Owner ?? Application.Current.MainWindow;

            // A maximized owner makes this window maximized; otherwise the window takes the
            // owner's actual size so the dim border covers it.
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

            this.RemoveLogicalChild(ft);
            Grid grid = new Grid();
            grid.Children.Add(b);
            grid.Children.Add(ft);
            this.Content = grid;

            return base.ShowDialog();
        }

        /// <summary>
        /// Applies the dimming overlay on the UI dispatcher without showing the window.
        /// </summary>
        public void SetBackgroundGrid()
        {
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                //变灰
                FrameworkElement ft = this.Content as FrameworkElement;
                ft.Width = this.Width;
                ft.Height = this.Height;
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

                this.RemoveLogicalChild(ft);
                Grid grid = new Grid();
                grid.Children.Add(b);
                grid.Children.Add(ft);
                this.Content = grid;
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Runs on every close: from the close button, from a DialogResult set by the confirm
        /// button, or from the system. So the close callback also runs after a confirm.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //防止因为关闭时转交对象为空，导致异常
            if (this.CloseBtnClickCallBack != null)
            {
                this.CloseBtnClickCallBack();
            }
        }



    }
}
