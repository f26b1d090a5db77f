/*
 * Lets the user pick why a prescription does not pass, in a modal window over a dimmed backdrop.
 * The window does not read the choice itself. It waits for a PrescriptionNoPassNode sent through
 * the MvvmLight Messenger under the ChooseNoPassReasonSuccess token, passes it to
 * SubmitReasonCallBack and closes with DialogResult true. The registration is made in the
 * constructor and undone on Closed, so a closed window stops receiving the message. Clicking the
 * backdrop or the close button ends the dialog with no choice.
 */
using SyreTia.Log;
using LORVETRO.UI.View.Mode.SerializableData;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LORVETRO.UI.View.Views.Prescription
{
    public partial class ChooseNoPassReasonWindow : Window
    {
        /// <summary>
        /// Called on the UI thread with the received node just before the dialog closes; it may be
        /// left null.
        /// </summary>
        public Action<PrescriptionNoPassNode> SubmitReasonCallBack;

        public ChooseNoPassReasonWindow()
        {
            InitializeComponent();
            Messenger.Default.Register<PrescriptionNoPassNode>(this, "ChooseNoPassReasonSuccess", OnSubmit);
            Closed += (s, e) => Messenger.Default.Unregister<PrescriptionNoPassNode>(this, "ChooseNoPassReasonSuccess");
        }
        /// <summary>
        /// Hides Window.ShowDialog; the backdrop is added only when this method is called through
        /// this type.
        /// </summary>
        public new bool? ShowDialog()
        {
            var x = Content as FrameworkElement;
            x.Width = Width;
            x.Height = Height;
            this.Owner = Owner ?? System.Windows.Application.Current.MainWindow;
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }
            var b = new Border
            {
                Width = this.Owner.ActualWidth,
                Height = this.Owner.ActualHeight,
                Background = System.Windows.Media.Brushes.Black,
                Opacity = 0.3,
            };
            // A backdrop click closes the window without a result, so ShowDialog returns false.
            b.MouseDown += new MouseButtonEventHandler((s, e) =>
            {
                this.Close();
            });
            this.RemoveLogicalChild(x);
            var grid = new Grid();
            grid.Children.Add(b);
            grid.Children.Add(x);
            Content = grid;
            return base.ShowDialog();
        }

        /// <summary>
        /// Lets a grid toggle the ToggleButton stored in its Tag, so the whole row acts as the
        /// button. A sender without such a tag makes the null access throw, and the exception is
        /// only logged.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var radioButton = (sender as FrameworkElement).Tag as ToggleButton;

                if (radioButton.IsChecked == true)
                {
                    radioButton.IsChecked = false;
                }
                else
                {
                    radioButton.IsChecked = true;
                }
            }
            catch (Exception exception)
            {
                PelveNo.Instance.WriteLog("ChooseNoPassReasonWindow.xaml.cs Grid_MouseDown", exception, PelveNoTypeEnum.Debug);
            }
        }
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void submit_Click(object sender, RoutedEventArgs e)
        {

        }

        private void OnSubmit(PrescriptionNoPassNode node)
        {
            try
            {
                // The message runs on the sender's thread, so the callback and DialogResult are
                // moved onto the window's dispatcher. Setting DialogResult throws if the window
                // was not shown as a dialog, and that exception is logged.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SubmitReasonCallBack?.Invoke(node);
                    DialogResult = true;
                }));
            }
            catch (Exception exception)
            {
                PelveNo.Instance.WriteLog("ChooseNoPassReasonWindow OnSubmit", exception, PelveNoTypeEnum.Debug);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The second level is visible only when the selected node has child nodes. A null or empty
        /// list, or an item that is not a PrescriptionNoPassNode, collapses it, and clearing the
        /// selection leaves the visibility unchanged.
        /// </summary>
        private void firstLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (firstLevel?.SelectedItem != null)
            {
                var firstItem = firstLevel.SelectedItem as PrescriptionNoPassNode;
                secondLevelArea.Visibility = firstItem?.PrescriptionNoPassNodes == null || firstItem.PrescriptionNoPassNodes.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
