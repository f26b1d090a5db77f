/*
 * Confirmation dialog for cancelling a consultation. Each button reports its choice through
 * ConfirmCallBack, true for confirm and false for cancel, and then closes. ShowDialog and Show
 * build the same layout, a two-column grid sized to the owner with a translucent mask spanning
 * both columns under the designed content. ShowDialog is modal, and Show returns at once.
 */
using SyreTia.Log;
using LORVETRO.Trade.DTP.Entries;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// ConfirmCancelConsult.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmCancelConsult : Window
    {
        /// <summary>
        /// May stay null; the buttons then just close the dialog.
        /// </summary>
        public Action<bool> ConfirmCallBack=null;
        public ConfirmCancelConsult()
        {
            InitializeComponent();
        }

        public new bool? ShowDialog()
        {

            var content = this.Content as FrameworkElement;
            // The content is pinned to its designed size so it does not stretch with the
            // owner-sized window.
            content.Width = this.Width; content.Height = this.Height;
            // Falls back to the main window, so the owner checks below never see null.
            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            { this.Height = Owner.ActualHeight; this.Width = Owner.ActualWidth; }
            var mask = new Border();
            mask.Width = Owner.ActualWidth;
            mask.Height = Owner.ActualHeight;
            mask.Background = System.Windows.Media.Brushes.Black;
            mask.Opacity = 0.3;
            this.RemoveLogicalChild(content);

            var grid = new Grid();
            // The content has no column set, so it sits in the star column and leaves a 120-pixel
            // strip on the right; a 1920-pixel-wide window gives the content column 1800 pixels.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(120, GridUnitType.Pixel) });
            grid.Children.Add(mask);
            // The mask spans both columns, so the dimming also covers the 120-pixel strip.
            Grid.SetColumnSpan(mask,2);
            grid.Children.Add(content);
            this.Content = grid;
            this.Visibility = Visibility.Visible;
            return base.ShowDialog();
        }


        /// <summary>
        /// Modeless counterpart of ShowDialog with the same layout steps.
        /// </summary>
        public new void Show()
        {
            var content = this.Content as FrameworkElement;
            content.Width = this.Width; content.Height = this.Height;
            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            { this.Height = Owner.ActualHeight; this.Width = Owner.ActualWidth; }
            var mask = new Border();
            mask.Width = Owner.ActualWidth;
            mask.Height = Owner.ActualHeight;
            mask.Background = System.Windows.Media.Brushes.Black;
            mask.Opacity = 0.3;
            this.RemoveLogicalChild(content);

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(120, GridUnitType.Pixel) });
            grid.Children.Add(mask);
            Grid.SetColumnSpan(mask, 2);
            grid.Children.Add(content);
            this.Content = grid;
            base.Show();
        }

        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ConfirmCallBack != null)
                {
                    // The callback runs before Close; if it throws, the exception is logged and
                    // the window stays open.
                    ConfirmCallBack(true);
                }
                this.Close();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConfirmCancelConsult confirm_Click", ex);
            }
        }

        private void cancle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ConfirmCallBack != null)
                {
                    // False reports the cancel choice.
                    ConfirmCallBack(false);
                }
                this.Close();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConfirmCancelConsult confirm_Click", ex);
            }
        }
    }
}
