/*
 * Modal prompt with cancel and continue buttons over a dimmed cover of its owner. SetPromptText
 * sets the owner, texts and button visibility, then blocks in ShowDialog. It returns true only
 * when continue sets DialogResult to true. The first ShowDialog call wraps the window's content in
 * a grid behind a translucent black border. Clicking that border closes the window. The isFirst
 * flag keeps later calls from wrapping the content again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.Home
{
    /// <summary>
    /// ChronicDiseasesPromptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChronicDiseasesPromptWindow : Window
    {
        //是否是第一次调用ShowDialog方法
        private bool isFirst = true;

        /// <summary>
        /// Owner falls back to the application's main window. A null button text leaves that
        /// button's label empty.
        /// </summary>
        public bool SetPromptText(string promptText, string cancleBtnText=null, string continueBtnText=null,Window theOwner=null)
        {
            if (theOwner != null)
            {
                this.Owner = theOwner;
            }
            else
            {
                Owner = Application.Current.MainWindow;
            }
            
            prompt.Text = promptText;
            this.cancleBtn_text.Text = cancleBtnText;
            this.cancleBtn.Visibility = Visibility.Visible;
            this.continueBtn_text.Text = continueBtnText;
            this.continueBtn.Visibility = Visibility.Visible;

            
            // Returns true only when continue was pressed. Cancel, close and clicking the dim area
            // all give false.
            if (ShowDialog()==true)
            {
                return true;
            }
            return false;
        }

        public ChronicDiseasesPromptWindow()
        {
            InitializeComponent();

            Owner = Owner ?? Application.Current.MainWindow;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void continue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void cancleBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Hides Window.ShowDialog so that the overlay is built before the base dialog opens.
        /// </summary>
        public new bool? ShowDialog()
        {
            if (isFirst)
            {
                isFirst = false;

                // Fixes the content's size to the window's designed size, so it does not stretch
                // to the owner-sized window.
                var control = this.Content as FrameworkElement;
                control.Width = this.Width;
                control.Height = this.Height;

                Owner = Owner ?? Application.Current.MainWindow;

                // Matches the owner's size, or maximizes to match a maximized owner, so the dim
                // layer covers it.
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
                // Closing without setting DialogResult makes ShowDialog return a value other than
                // true.
                border.MouseDown += (s, e) => { Close(); };

                // The content must leave the window before it can be added to the new grid, since
                // an element may have only one parent.
                this.RemoveLogicalChild(control);
                var grid = new Grid();

                grid.Children.Add(border);
                grid.Children.Add(control);

                Content = grid;
            }

            return base.ShowDialog();
        }

    }
}
