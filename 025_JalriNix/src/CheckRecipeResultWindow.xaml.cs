/*
 * Modal dialog where a pharmacist passes or rejects a prescription. ShowDialog sizes the window
 * over the active window and puts a dimmed backdrop, which closes the dialog when clicked, behind
 * the content. Choosing the reject option opens a reason picker. If the pharmacist picks a reason,
 * it is kept and the result is submitted at once; if they cancel, the choice goes back to pass.
 * Submitting hands the pass flag and the reason to LocalPharmCheckResultCallback, which can keep
 * the dialog open by returning false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SyreTia.DataDefine;
using System.Windows.Interop;

using LORVETRO.UI.View.Views.Prescription;
using LORVETRO.UI.View.Mode.SerializableData;
using System.Windows.Media;

namespace JalriNix
{
    /// <summary>
    /// CheckRecipeResultWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CheckRecipeResultWindow : Window
    {
        public CheckRecipeResultWindow()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Hides Window.ShowDialog, so the backdrop is only built when the call goes through this
        /// type. It moves the XAML content into a new grid that sits above a black border at 0.3
        /// opacity.
        /// </summary>
        public new bool?ShowDialog()
        {
            FrameworkElement frameworkElement = (this.Content as FrameworkElement);

            frameworkElement.Width = this.Width;
            frameworkElement.Height = this.Height;

            this.Owner = GetForegroundWindow();
            if (Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }

            Border border = new Border();
            border.Width = Owner.ActualWidth;
            border.Height = Owner.ActualHeight;
            border.Background = Brushes.Black;
            border.Opacity = 0.3;
            border.MouseUp += (s, e) => this.Close();
            // The content must be detached from the window before it can become a child of the
            // grid.
            this.RemoveLogicalChild(frameworkElement);
            Grid grid = new Grid();

            grid.Children.Add(border);
            grid.Children.Add(frameworkElement);
            this.Content = grid;
            return base.ShowDialog();
        }
        private Window GetForegroundWindow()
        {
            WindowCollection windowCollection = Application.Current.Windows;
            for (int i = 0; i < windowCollection.Count; i++)
            {
                if (windowCollection[i].IsActive)
                {
                    return windowCollection[i];
                }
            }
            return Application.Current.MainWindow;
        }
        public Func<bool, string, bool> LocalPharmCheckResultCallback;
        private string reason = null;
        private void SubmitResult_Click(object sender, RoutedEventArgs e)
        {
            // Only an explicit false keeps the window open. With no callback, the null result is
            // not equal to false, so the window closes.
            if (LocalPharmCheckResultCallback?.Invoke(pass.IsChecked.Value, reason) == false) return;
            this.Close();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var chooseNoPassReasonView = new ChooseNoPassReasonWindow();
            chooseNoPassReasonView.SubmitReasonCallBack = null;
            chooseNoPassReasonView.SubmitReasonCallBack += (PrescriptionNoPassNode node) =>
            {
                if (node != null)
                {
                    reason = node.Reason;
                }
            };
            if (chooseNoPassReasonView.ShowDialog() != true) pass.IsChecked = true;
            else SubmitResult_Click(null, null);
        }
    }
}
