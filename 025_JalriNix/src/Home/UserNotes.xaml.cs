/*
 * Shows a notice window over the main window. ShowDialog and Show wrap the XAML content in a grid
 * on top of a 30%-opaque black border sized to the owner, and clicking that mask closes the
 * window. Yes and No set DialogResult, and loading the window clears the shared user's openId,
 * avatar and nickName.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalriNix.Home
{
    /// <summary>
    /// UserNotes.xaml 的交互逻辑
    /// </summary>
    public partial class UserNotes : Window
    {
        public UserNotes()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Declared with new, so the mask is added only when the call goes through a UserNotes
        /// reference. A call through a Window reference runs the base method unchanged.
        /// </summary>
        public new bool? ShowDialog()
        {
            FrameworkElement content = Content as FrameworkElement;
            // The content keeps the window's design size before the window itself is stretched to
            // cover the owner.
            content.Width = Width;
            content.Height = Height;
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
            Border mask = new Border();
            mask.Width = Owner.ActualWidth;
            mask.Height = Owner.ActualHeight;
            mask.Background = Brushes.Black;
            mask.Opacity = 0.3;
            mask.MouseUp += (s, e) => Close();
            // The content must leave the window's logical tree before it can join the grid,
            // because a WPF element has only one logical parent. The mask is added first, so the
            // content lies above it and only clicks outside the content close the window.
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(mask);
            grid.Children.Add(content);
            Content = grid;
            return base.ShowDialog();
        }
        public new void Show()
        {
            FrameworkElement content = Content as FrameworkElement;
            content.Width = Width;
            content.Height = Height;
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
            Border mask = new Border();
            mask.Width = Owner.ActualWidth;
            mask.Height = Owner.ActualHeight;
            mask.Background = Brushes.Black;
            mask.Opacity = 0.3;
            mask.MouseUp += (s, e) => Close();
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(mask);
            grid.Children.Add(content);
            Content = grid;
            base.Show();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            // On a modal showing, setting DialogResult closes the window and becomes the return
            // value of ShowDialog.
            this.DialogResult = true;
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DradaRio.User.UserInfoDmn.Instance.openId = "";
            DradaRio.User.UserInfoDmn.Instance.avatar = null;
            DradaRio.User.UserInfoDmn.Instance.nickName = "";
        }
    }
}
