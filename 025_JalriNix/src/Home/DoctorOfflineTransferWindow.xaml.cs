/*
 * Shows a dialog over the owner window. The dialog's own content is moved into a generated layout
 * that dims the owner window. Show and ShowDialog build the same visual tree. They set the owner
 * to the application's main window if none is set, then either maximize or copy the owner's size.
 * They put a 30% opaque black layer behind the content, and clicking that layer closes the window,
 * just like the confirm button. The content is placed in the wider of two columns split 2:1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;

namespace JalriNix.Home
{
    /// <summary>
    /// DoctorOfflineTransferWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DoctorOfflineTransferWindow
    {
        public DoctorOfflineTransferWindow()
        {
            this.InitializeComponent();
        }


        private void confirmBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Declared with new, so this layout runs only when the call is made through a
        /// DoctorOfflineTransferWindow reference, not through a Window reference.
        /// </summary>
        public new bool? ShowDialog()
        {
            FrameworkElement root = this.Content as FrameworkElement;
            // The root takes the window's size as it is before the window is stretched to the
            // owner below.
            root.Width = this.Width;
            root.Height = this.Height;
            this.Owner = this.Owner ?? System.Windows.Application.Current.MainWindow;
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }
            var d = new Border()
            {
                Width = Owner.ActualWidth,
                Height = Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3
            };
            // A click anywhere on the dimmed area dismisses the dialog, the same as the confirm
            // button.
            d.MouseUp += (s, e) => this.Close();
            // The root must be detached from the window before it is added to the new grid,
            // because a WPF element can have only one logical parent.
            this.RemoveLogicalChild(root);
            Grid grid = new Grid();
            grid.Children.Add(d);

            Grid g = new Grid();
            ColumnDefinition colDef1 = new ColumnDefinition();
            // Two star columns at 2:1; the root has no column set, so it sits in column 0. For
            // example, with a 1500-wide owner it gets about 1000 of the width.
            colDef1.Width = new GridLength(2, GridUnitType.Star);
            ColumnDefinition colDef2 = new ColumnDefinition();
            colDef2.Width = new GridLength(1, GridUnitType.Star);
            g.ColumnDefinitions.Add(colDef1);
            g.ColumnDefinitions.Add(colDef2);
            g.Children.Add(root);
            grid.Children.Add(g);
            this.Content = grid;
            return base.ShowDialog();
        }
        /// <summary>
        /// Non-modal counterpart of ShowDialog with the identical overlay layout; it returns
        /// immediately instead of waiting for the window to close.
        /// </summary>
        public new void Show()
        {
            FrameworkElement root = this.Content as FrameworkElement;
            root.Width = this.Width;
            root.Height = this.Height;
            this.Owner = this.Owner ?? System.Windows.Application.Current.MainWindow;
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }
            var d = new Border()
            {
                Width = Owner.ActualWidth,
                Height = Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3
            };
            d.MouseUp += (s, e) => this.Close();
            this.RemoveLogicalChild(root);
            Grid grid = new Grid();
            grid.Children.Add(d);

            Grid g = new Grid();
            ColumnDefinition colDef1 = new ColumnDefinition();
            colDef1.Width = new GridLength(2, GridUnitType.Star);
            ColumnDefinition colDef2 = new ColumnDefinition();
            colDef2.Width = new GridLength(1, GridUnitType.Star);
            g.ColumnDefinitions.Add(colDef1);
            g.ColumnDefinitions.Add(colDef2);
            g.Children.Add(root);
            grid.Children.Add(g);
            this.Content = grid;
            base.Show();
        }
    }
}
