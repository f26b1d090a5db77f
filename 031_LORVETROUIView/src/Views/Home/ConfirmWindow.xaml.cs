/*
 * Confirmation window that shows a prompt and runs a confirm or cancel callback. It can be shown
 * modeless with Show or modally with the ShowDialog override. The override wraps the content over
 * a translucent black layer sized to the owner and sets IsModal. Each button clears the prompt and
 * runs its callback. It then sets DialogResult (true for confirm, false for cancel) when modal, or
 * closes the window when modeless.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.Home
{
    /// <summary>
    /// ConfirmWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmWindow : Window
    {
        public Action ConfrimBtnClickCallBack;

        public Action CancleBtnClickCallBack;

        /// <summary>
        /// Set only by ShowDialog. Setting DialogResult on a window not shown as a dialog throws,
        /// so the button handlers check this first.
        /// </summary>
        private bool IsModal;

        public ConfirmWindow(string prompt) : this(prompt, null, null) { }

        public ConfirmWindow(string prompt, Action confrimBtnClickCallBack, Action cancleBtnClickCallBack) : this(prompt, confrimBtnClickCallBack, cancleBtnClickCallBack, null) { }


        /// <summary>
        /// An explicit owner wins. Otherwise the main window is used if no owner was set yet.
        /// </summary>
        public ConfirmWindow(string prompt, Action confrimBtnClickCallBack, Action cancleBtnClickCallBack, Window theOwner)
        {
            InitializeComponent();


            this.ConfrimBtnClickCallBack = confrimBtnClickCallBack;

            this.CancleBtnClickCallBack = cancleBtnClickCallBack;

            if (theOwner != null)
            {
                this.Owner = theOwner;
            }
            else if (Owner == null)
            {
                Owner = Application.Current.MainWindow;
            }
            this.prompt.Text = prompt;
        }


        /// <summary>
        /// The callback runs before the window closes or returns, so it sees the window still open.
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            this.prompt.Text = "";
            this.ConfrimBtnClickCallBack?.Invoke();

            if (IsModal)
            {
                this.DialogResult = true;
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Rebuilds the overlay on each call. It sizes the window to the owner, or maximizes it
        /// when the owner is maximized.
        /// </summary>
        public new bool? ShowDialog()
        {
            var control = this.Content as FrameworkElement;
            control.Width = this.Width;
            control.Height = this.Height;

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

            var border = new Border();
            border.Width = Owner.ActualWidth;
            border.Height = Owner.ActualHeight;
            border.Background = Brushes.Black;
            border.Opacity = 0.3;

            // Detaches the content from the window so the grid can take it as a child.
            this.RemoveLogicalChild(control);
            var grid = new Grid();

            grid.Children.Add(border);
            grid.Children.Add(control);

            this.Content = grid;
            IsModal = true;
            return base.ShowDialog();
        }

        private void CancleBtn_Click(object sender, RoutedEventArgs e)
        {
            this.prompt.Text = "";
            this.CancleBtnClickCallBack?.Invoke();

            if (IsModal)
            {
                this.DialogResult = false;
            }
            else
            {
                this.Close();
            }
        }
    }
}
