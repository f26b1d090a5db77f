/*
 * A modal window that shows selected drugs over a dimmed copy of the owner's area. ShowDialog uses
 * the same grid-and-overlay wrapping as the other DTP dialogs, but here the overlay closes on
 * MouseDown. The close button ends the dialog with false. Closing through the overlay sets no
 * DialogResult, which also makes ShowDialog return false. Handling ManipulationBoundaryFeedback
 * stops touch over-scrolling in the list from shifting the whole window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.DTP
{
    /// <summary>
    /// SelectedDrugsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectedDrugsWindow : Window
    {
        public SelectedDrugsWindow()
        {
            InitializeComponent();
        }

        public new bool? ShowDialog()
        {
            // The root content's size is fixed to the window's design size before the window is
            // stretched to cover the owner.
            FrameworkElement frameElement = Content as FrameworkElement;
            frameElement.Width = this.Width;
            frameElement.Height = this.Height;
            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }
            Border gridContainer = new Border();
            gridContainer.Width = Owner.ActualWidth;
            gridContainer.Height = Owner.ActualHeight;
            gridContainer.Background = Brushes.Black;
            gridContainer.Opacity = 0.3;
            // Uses MouseDown, so the window closes on press rather than on release.
            gridContainer.MouseDown += (s, e) =>
            {
                this.Close();
            };

            // The content must be detached from the window before it can be added to another
            // panel.
            this.RemoveLogicalChild(frameElement);
            Grid content = new Grid();
            content.Children.Add(gridContainer);
            content.Children.Add(frameElement);
            this.Content = content;
            return base.ShowDialog();
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return false.
            this.DialogResult = false;
        }

        private void ListBox_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled suppresses the default boundary feedback, which would
            // otherwise move the window when a touch scroll hits the list's end.
            e.Handled = true;
        }
    }
}
