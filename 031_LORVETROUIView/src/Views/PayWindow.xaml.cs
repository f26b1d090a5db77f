/*
 * Shows the payment dialog and reacts to payment statuses broadcast on the MvvmLight Messenger
 * under the "ERPPayStatus" token. Success opens an owned PaySuccessWindow modally and, once that
 * closes, ends this dialog with true. Failure shows a prompt and leaves the dialog open, while
 * either timeout ends it with false. Two converters turn a numeric payment-type value into
 * visibility for the ZhiFuBao and WeChat elements.
 */
using LORVETRO.UI.View.ViewMode.DrugstoreCenter;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// PayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PayWindow : Window
    {
        /// <summary>
        /// Last success dialog opened; if still set, it is closed on unload.
        /// </summary>
        private PaySuccessWindow successWindow;

        public PayWindow()
        {
            InitializeComponent();

            // Registered for the window's lifetime and removed in Window_Unloaded.
            Messenger.Default.Register<ERPPayStatusEnum>(this, "ERPPayStatus", OnPay);
        }

        void OnPay(ERPPayStatusEnum status)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // successWindow.ShowDialog blocks this handler until the success dialog closes, so
                // DialogResult is set to true only afterwards.
                if (status == ERPPayStatusEnum.success)
                {
                    if (successWindow != null && successWindow.IsActive) successWindow.Close();
                    successWindow = new PaySuccessWindow();
                    successWindow.Owner = this;
                    successWindow.ShowDialog();
                    DialogResult = true;
                }
                else if (status == ERPPayStatusEnum.failure)
                {
                    // Only a prompt is raised and DialogResult is left untouched, so the pay
                    // window stays open.
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow2.Instance.SetPromptText("支付失败！", null, "确定");
                }
                else if (status == ERPPayStatusEnum.timeout || status == ERPPayStatusEnum.PayTimeOut)
                {
                    DialogResult = false;
                }
            }));
        }

        /// <summary>
        /// Builds the same dimmed-backdrop overlay as the other dialogs. It must be called through
        /// a PayWindow-typed reference because it hides Window.ShowDialog rather than overriding
        /// it.
        /// </summary>
        public new bool? ShowDialog()
        {
            FrameworkElement fe = this.Content as FrameworkElement;
            fe.Width = this.Width;
            fe.Height = this.Height;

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

            border.MouseDown += (s, e) =>
            {
                Close();
            };
            RemoveLogicalChild(fe);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(fe);
            Content = grid;
            return base.ShowDialog();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (successWindow != null) successWindow.Close();
            Messenger.Default.Unregister<ERPPayStatusEnum>(this, "ERPPayStatus", OnPay);
            Messenger.Default.Unregister<ERPPayStatusEnum>(this, "ERPPayStatus", OnPay);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }

    /// <summary>
    /// One-way converter: a value whose text parses as the integer 1 gives Visible. Anything else,
    /// including null or non-numeric text, gives Hidden, which still reserves the element's layout
    /// space.
    /// </summary>
    public class ZhiFuBaoVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                string work = value.ToString();
                int o = -1;
                if (Int32.TryParse(work, out o))
                {
                    if (o == 1)
                    {
                        return Visibility.Visible;
                    }
                }
            }
            return Visibility.Hidden;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Binding back is not supported, so this converter fits only one-way bindings.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Works like ZhiFuBaoVisibilityConverter but matches 2. Example: a bound value of "2" shows
    /// the WeChat element while the ZhiFuBao converter hides its own element.
    /// </summary>
    public class WeChatVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                string work = value.ToString();
                int o = -1;
                if (Int32.TryParse(work, out o))
                {
                    if (o == 2)
                    {
                        return Visibility.Visible;
                    }
                }
            }
            return Visibility.Hidden;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
