/*
 * Shows a prompt message with an optional action button, either as an ordinary window or through
 * the hiding ShowDialog below as a modal dialog over a dimmed mask. SetPromptText fills in the
 * text, owner and button state before the window is shown. Clicking the action button runs
 * ButtonClickCallBack and then ends the dialog with a true result, or closes a non-modal window.
 * When the window unloads, the button, texts and callback are reset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.Common.Prompt
{
    /// <summary>
    /// PromptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PromptWindow : Window
    {
        /// <summary>
        /// 按钮点击回调
        /// </summary>
        public Action ButtonClickCallBack;

        /// <summary>
        /// 获取当前是否是模态窗口
        /// </summary>
        public bool IsModal { get; set; }

        public PromptWindow()
        {
            this.InitializeComponent();
            // Falls back to the application's main window when no owner has been set yet.
            Owner = Owner ?? Application.Current.MainWindow;
        }

        /// <summary>
        /// The tri-state isBtnShow picks the button layout: true shows it with btnText, false hides
        /// it but keeps its layout space, and null collapses it so it takes no space. btnText is
        /// applied only in the true case, and the owner is replaced on every call.
        /// </summary>
        public void SetPromptText(string promptText, bool? isBtnShow = null, string btnText = null, Window theOwner = null)
        {
            this.prompt.Text = promptText;
            if (null != theOwner)
            {
                Owner = theOwner;
            }
            else
            {
                Owner = Application.Current.MainWindow;
            }

            if (isBtnShow == true)
            {
                this.btn_text.Text = btnText;
                this.btn.Visibility = Visibility.Visible;
            }
            else if (isBtnShow == false)
            {
                this.btn.Visibility = Visibility.Hidden;
            }
            else
            {
                this.btn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 改变按钮的显示
        /// </summary>
        /// <param name="text"></param>
        /// <param name="isShow"></param>
        public void ShowButton(string text, bool? isShow)
        {
            this.btn_text.Text = text;
            if (isShow == true)
            {
                this.btn.Visibility = Visibility.Visible;
            }
            else if (isShow == false)
            {
                this.btn.Visibility = Visibility.Hidden;
            }
            else
            {
                this.btn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 重写模态方法，使用蒙版
        /// </summary>
        /// <returns></returns>
        public new bool? ShowDialog()
        {
            // Pins the existing content to the window's current size before the window grows to
            // cover the owner, so the content keeps its size inside the larger grid. This assumes
            // Content is a FrameworkElement.
            FrameworkElement content = this.Content as FrameworkElement;
            content.Width = this.Width;
            content.Height = this.Height;
            Owner = Owner ?? Application.Current.MainWindow;
            // A maximized owner gets a maximized prompt; otherwise the prompt copies the owner's
            // current rendered size.
            if (Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }

            // A black border at 30% opacity, sized to the owner, forms the dimmed mask behind the
            // prompt content.
            var background = new Border()
            {
                Width = Owner.ActualWidth,
                Height = Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3
            };
            // Clicking the mask closes the dialog without setting DialogResult, so ShowDialog
            // returns false.
            background.MouseDown += delegate (object s, MouseButtonEventArgs e)
            {
                this.Close();
            };

            // The content is detached from the window's logical tree before it is re-parented into
            // the new grid, with the mask added first so it is drawn underneath.
            this.RemoveLogicalChild(content);
            Grid newPanel = new Grid();
            newPanel.Children.Add(background);
            newPanel.Children.Add(content);
            this.Content = newPanel;
            // IsModal is set before the blocking call so that btn_Click knows to end the dialog
            // through DialogResult.
            this.IsModal = true;
            return base.ShowDialog();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing through this button leaves DialogResult unset, so a modal caller receives
            // false.
            this.prompt.Text = "";
            this.Close();
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            this.prompt.Text = "";
            if (this.ButtonClickCallBack != null)
            {
                this.ButtonClickCallBack();
            }
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true; a
            // non-modal window is closed directly instead.
            if (this.IsModal)
            {
                this.DialogResult = true;
            }
            else
            {
                this.Close();
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Resets the window so a later use starts with a collapsed button, empty texts and no
            // callback.
            this.btn.Visibility = Visibility.Collapsed;
            this.btn_text.Text = "";
            this.prompt.Text = "";
            this.ButtonClickCallBack = null;
        }
    }
}
