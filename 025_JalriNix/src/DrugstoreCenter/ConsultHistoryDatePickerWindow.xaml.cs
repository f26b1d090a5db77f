/*
 * Modal dialog for picking one date: Ok closes it and passes the picker's string value to
 * SelectDateCallback, while Cancel or a click on the shaded backdrop closes it without a callback.
 * Its ShowDialog wraps the content in a grid above a translucent backdrop sized to the owner
 * window.
 */
using LORVETRO.UI.View;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// ConsultHistoryDatePickerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultHistoryDatePickerWindow : Window
    {
        public Action<string> SelectDateCallback;
        public ConsultHistoryDatePickerWindow(string lastSelectedDate)
        {
            InitializeComponent();
            /*
             * 绑定的界面显示不出来只能在初始化时重新赋值
             * 猜测原因：datePicker的value绑定影响到了Binding的update过程
             * 具体问题出现在DataContext的初始化过程
             *  
             */
            if (!string.IsNullOrEmpty(lastSelectedDate))
                this.StartDate.Value = lastSelectedDate;

        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // The callback gets the raw Value string, which the caller parses with DateTime.Parse.
            SelectDateCallback(this.StartDate.Value);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Declared with new, so this version runs only when it is called through a
        /// ConsultHistoryDatePickerWindow reference, as ConsultHistoryControl does.
        /// </summary>
        public new bool? ShowDialog()
        {
            //这里datapicker的大小决定了他显示出来的大小，因此这里通过预留方法来加强copy过来代码的扩展性
            FrameworkElement root = Content as FrameworkElement;
            // The content keeps the window's designed size even after the window itself is
            // stretched to cover the owner.
            root.Width = this.Width;
            root.Height = this.Height;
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
            Border background = new Border();
            background.Width = Owner.ActualWidth;
            background.Height = Owner.ActualHeight;
            background.Background = Brushes.Black;
            background.Opacity = 0.3;
            background.MouseUp += (s, e) => Close();
            // The content must be detached from the window before it can join the new grid; the
            // backdrop is added first so the content is drawn above it.
            RemoveLogicalChild(root);
            Grid mainGrid = new Grid();
            mainGrid.Children.Add(background);
            mainGrid.Children.Add(root);
            Content = mainGrid;
            return base.ShowDialog();
        }
    }
}
