/*
 * Shows a notice picture over the active window with a dimmed backdrop, and reports through
 * CloseCallback which of its two buttons closed it. The constructor loads the configured picture
 * and falls back to a bundled default if loading fails. ShowDialog and Show both choose an owner
 * through GetForegroundWindow and size the window to that owner. Both then wrap the XAML content
 * in a grid on top of a translucent black layer before displaying.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace JalriNix.Evaluate
{
    /// <summary>
    /// NoticeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NoticeWindow : Window
    {
        public Action<bool> CloseCallback;
        public NoticeWindow()
        {
            InitializeComponent();
            // Subscribed before Source is set, so if the configured picture below fails to load,
            // the bundled default image takes its place.
            noticeImg.ImageFailed += (s, e) =>
            {
                noticeImg.Source = new BitmapImage(new Uri("/Home/Image/insurance_notice_default.png", UriKind.RelativeOrAbsolute));
            };

            // A null or empty setting leaves the Source as defined in XAML.
            if (!string.IsNullOrEmpty(MainWindow.kInsuranceNoticePicture))
                noticeImg.Source = new BitmapImage(new Uri(MainWindow.kInsuranceNoticePicture, UriKind.RelativeOrAbsolute));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Invoked after Close; false marks dismissal, while the other button reports true.
            CloseCallback?.Invoke(false);
        }

        public new bool? ShowDialog()
        {
            FrameworkElement content = this.Content as FrameworkElement;
            content.Width = this.Width;
            content.Height = this.Height;
            this.Owner = GetForegroundWindow();

            // A maximized owner is matched by maximizing; otherwise the window takes the owner's
            // rendered size so the backdrop covers it exactly.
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
            // The content is still the window's logical child, and detaching it lets it be added
            // to the new grid. The backdrop is added first so it renders underneath.
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(content);
            Content = grid;
            return base.ShowDialog();
        }

        private Window GetForegroundWindow()
        {
            // Returns the first window reporting IsActive, or the application's main window when
            // none is active.
            var windows = Application.Current.Windows;
            for(int index = 0; index < windows.Count; index++)
            {
                if (windows[index].IsActive)
                    return windows[index];
            }
            return Application.Current.MainWindow;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
            CloseCallback?.Invoke(true);
        }

        /// <summary>
        /// Modeless counterpart of ShowDialog with the same layout steps. It replaces Window.Show
        /// only for calls made through a NoticeWindow-typed reference.
        /// </summary>
        public void Show()
        {

            FrameworkElement content = this.Content as FrameworkElement;
            content.Width = this.Width;
            content.Height = this.Height;
            this.Owner = GetForegroundWindow();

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
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(content);
            Content = grid;
            base.Show();
        }
    }
}
