/*
 * Shows the patient model as a modal dialog laid over a dimmed copy of the owner window.
 * ShowDialog wraps the XAML content in a grid behind a translucent black border. Clicking that
 * border or the close button closes the window without a result. The consult button sets
 * DialogResult to true, which ends the modal loop.
 */
using LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.AllMedicalInsurance.HuNanMedicalInsurance
{
    /// <summary>
    /// PatientInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PatientInfoWindow : Window
    {
        private WaitConsultPatientModel data;

        public PatientInfoWindow(WaitConsultPatientModel patientModel)
        {
            this.InitializeComponent();
            data = patientModel;
            this.DataContext = data;
        }

        /// <summary>
        /// 弹出弹出层
        /// </summary>
        /// <returns></returns>
        public new bool? ShowDialog()
        {
            FrameworkElement panel = this.Content as FrameworkElement;
            panel.Width = this.Width;
            panel.Height = this.Height;
            // The 110 bottom margin lifts the panel above the lower edge of the window.
            panel.Margin = new Thickness(0, 0, 0, 110);
            this.Owner = this.Owner ?? Application.Current.MainWindow;

            // 调整窗体大小和位置 显示遮罩层
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }
            Border border = new Border();
            border.Width = this.Owner.ActualWidth;
            border.Height = this.Owner.ActualHeight;
            border.Background = Brushes.Black;
            border.Opacity = 0.3;
            // Clicking the dimmed area closes the dialog, and ShowDialog then returns false.
            border.MouseDown += (object s, System.Windows.Input.MouseButtonEventArgs e) =>
                {
                    this.Close();
                };
            // The panel must leave the window's logical tree before the grid can take it as a
            // child.
            this.RemoveLogicalChild(panel);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(panel);
            this.Content = grid;
            return base.ShowDialog();
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 立即问诊
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConsultBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it, so ShowDialog returns true.
            DialogResult = true;
        }
    }
}
