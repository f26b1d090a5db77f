/*
 * Shows a modal dialog over a dimmed area the size of its owner and lets the user accept or cancel
 * it. The static Entry property reads and writes the business type held by
 * ConsultBusinessDmn.Instance. On load, that value decides whether calreTorArea or ftArea is
 * shown. A clickable run opens a PrevConsultPopupWnd, and one reference to it is kept so the popup
 * can be closed when a new one opens or when this window unloads. Callers get the dimmed backdrop
 * only through this class's own ShowDialog.
 */
using LORVETRO.UI.View.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SyreTia.Log;
using LORVETRO.Trade.ERP.Entries;
using LORVETRO.UI.View.ViewMode;
using DradaRio.User;
using LORVETRO.UI.View.Views.Home;
using DradaRio.Store;
using LORVETRO.Trade.DTP.Entries;
using JalriNix;
using DradaRio.Business;
using DradaRio;


namespace LORVETRO.UI.View
{
    /// <summary>
    /// UserNotes4.xaml 的交互逻辑
    /// </summary>
    public partial class UserNotes4 : Window
    {
        /// <summary>
        /// Last popup opened from the run; null until the first click.
        /// </summary>
        private Views.PrevConsultPopupWnd prevConsultw;

        /// <summary>
        /// Static and backed by ConsultBusinessDmn.Instance, so setting it changes the value every
        /// other reader of that BusinessType sees, not just this window.
        /// </summary>
        public static JalriNix.EntryType Entry
        {
            get { return ConsultBusinessDmn.Instance.BusinessType; }
            set { ConsultBusinessDmn.Instance.BusinessType = value; }
        }


        public UserNotes4()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        /// <summary>
        /// Hides Window.ShowDialog with new, so the overlay is built only when the call goes
        /// through a UserNotes4-typed reference.
        /// </summary>
        public new bool? ShowDialog()
        {
            // Pins the content to the designed window size before the window is stretched to the
            // owner's size, so the dialog body keeps its own size inside the larger grid.
            FrameworkElement fe = this.Content as FrameworkElement;
            fe.Width = this.Width;
            fe.Height = this.Height;

            // Falls back to the main window when no owner was set. The window then copies the
            // owner's maximized state or its actual size so the backdrop covers it.
            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
                WindowState = WindowState.Maximized;
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            Border border = new Border
            {
                Width = Owner.ActualWidth,
                Height = Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3
            };

            // Clicking the dimmed area around the content closes the dialog without setting
            // DialogResult.
            border.MouseDown += (s, e) =>
            {
                Close();
            };
            // The content is still the window's logical child, and WPF allows only one logical
            // parent, so it is detached before being added to the grid above the backdrop.
            RemoveLogicalChild(fe);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(fe);
            Content = grid;
            return base.ShowDialog();
        }


        private void Cancle_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any value other than CalreTor shows ftArea.
            if (Entry == EntryType.CalreTor)
            {
                calreTorArea.Visibility = Visibility.Visible;
                ftArea.Visibility = Visibility.Collapsed;
            }
            else
            {
                calreTorArea.Visibility = Visibility.Collapsed;
                ftArea.Visibility = Visibility.Visible;
            }
        }

        private void Run_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closes a popup still active from an earlier click before the reference is replaced.
            if (prevConsultw != null && prevConsultw.IsActive)
            {
                prevConsultw.Close();
            }
            prevConsultw = new PrevConsultPopupWnd();
            prevConsultw.ShowDialog();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Uses IsLoaded rather than IsActive, so a popup that is open but not focused is
            // closed as well.
            if (prevConsultw != null && prevConsultw.IsLoaded)
            {
                prevConsultw.Close();
            }
        }
    }
}
