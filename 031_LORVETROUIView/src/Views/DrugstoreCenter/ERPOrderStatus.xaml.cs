/*
 * Shows one order's details in a modal window that covers its owner with a dim overlay. The
 * constructor stores the order in the shared ERPOrderStatusData singleton and binds to it.
 * Window_Loaded highlights one of two payment borders based on the order's type, and ShowDialog
 * wraps the content in the overlay before showing it.
 */
using LORVETRO.UI.View.Mode;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.DrugstoreCenter
{
    /// <summary>
    /// ERPOrderStatus.xaml 的交互逻辑
    /// </summary>
    public partial class ERPOrderStatus : Window
    {
        public ERPOrderStatusData Data
        {
            get { return ERPOrderStatusData.Instance; }
        }
        public ERPOrderStatus(ERPOrderItem orderItem)
        {
            InitializeComponent();
            // The singleton is shared, so opening another detail window replaces the order that
            // every open one binds to.
            Data.Order = orderItem;
            this.DataContext = Data;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The matching border gets blue (51,153,255) and the other gets grey (225,225,225);
            // any other type leaves both as the XAML set them.
            if (Data.Order.type == "B00140002")
            {
                zhifubao.BorderBrush = new SolidColorBrush(Color.FromRgb(51, 153, 255));
                wechat.BorderBrush = new SolidColorBrush(Color.FromRgb(225, 225, 225));
            }
            else if (Data.Order.type == "B00140001")
            {
                wechat.BorderBrush = new SolidColorBrush(Color.FromRgb(51, 153, 255));
                zhifubao.BorderBrush = new SolidColorBrush(Color.FromRgb(225, 225, 225));
            }
        }
        /// <summary>
        /// Hides Window.ShowDialog with new, so the overlay is added only when the call goes
        /// through an ERPOrderStatus reference.
        /// </summary>
        public new bool? ShowDialog()
        {
            SetBackgroundGrid();
            return base.ShowDialog();
        }
        /// <summary>
        /// 设置背景Grid
        /// </summary>
        private void SetBackgroundGrid()
        {
            // The content takes the window's designed size before the window is stretched to its
            // owner, so it keeps that size inside the enlarged window.
            FrameworkElement child = Content as FrameworkElement;
            child.Width = Width;
            child.Height = Height;

            Owner = Owner ?? Application.Current.MainWindow;
            //是否最大化
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            //创建背景窗体
            Border borderParent = new Border();
            borderParent.Width = Owner.ActualWidth;
            borderParent.Height = Owner.ActualHeight;
            borderParent.Background = Brushes.Black;
            borderParent.Opacity = 0.3;
            borderParent.MouseUp += (s, e) => { Close(); };

            // The content must leave the window's logical tree before it can become a child of the
            // new Grid. It is added after the overlay so it is drawn on top, and a click on the
            // overlay closes the window.
            RemoveLogicalChild(child);
            Grid gridContent = new Grid();
            gridContent.Children.Add(borderParent);
            gridContent.Children.Add(child);
            Content = gridContent;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
