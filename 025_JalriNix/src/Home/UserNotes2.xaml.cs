/*
 * Asks the user to confirm a hospital and a disease. The window is shown modally over the main
 * window, behind the click-to-close dim mask built in ShowDialog, and Yes and No set DialogResult.
 * Loading it clears the shared user's openId, avatar and nickName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalriNix.Home
{
    /// <summary>
    /// UserNotes2.xaml 的交互逻辑
    /// </summary>
    public partial class UserNotes2 : Window
    {
        public UserNotes2(string hospital,string disease)
        {
            InitializeComponent();
            this.hospital.Text = hospital;
            // Every 专区 in the disease text becomes 患者, so a disease of A专区 shows as A患者. The
            // disease argument must not be null.
            this.disease.Text = disease.Replace("专区","患者");
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Hides Window.ShowDialog, so the mask appears only when the call goes through a
        /// UserNotes2 reference.
        /// </summary>
        public new bool? ShowDialog()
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
            // Detaching the content first lets it be re-parented into the grid, where it sits
            // above the mask.
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(mask);
            grid.Children.Add(content);
            Content = grid;
            return base.ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DradaRio.User.UserInfoDmn.Instance.openId = "";
            DradaRio.User.UserInfoDmn.Instance.avatar = null;
            DradaRio.User.UserInfoDmn.Instance.nickName = "";
        }
    }
}
