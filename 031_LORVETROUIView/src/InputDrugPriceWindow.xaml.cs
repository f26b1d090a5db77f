/*
 * Collects a price from an on-screen keypad that sits inside a dimmed overlay covering the owner
 * window. On OK, it returns the parsed value through DrugSumPrice and sets DialogResult to true.
 * The overlay is built only when this class's own ShowDialog is called. numInput_Click edits
 * tbx_price, and ButtonOk_Click validates it. Errors are shown through the shared
 * PromptWindow4.Modalinstance3, which Window_Unloaded closes again.
 */
using DradaRio.Prescription;
using LORVETRO.UI.View.Views.Home;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// InputDrugPriceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InputDrugPriceWindow : System.Windows.Window
    {
        /// <summary>
        /// Parses PrescriptionData.Instance.TaskId. A null or non-numeric TaskId gives 0, because
        /// TryParse sets ret to 0 on failure.
        /// </summary>
        public static long kTaskId
        {
            get
            {
                long ret = -1;
                long.TryParse(PrescriptionData.Instance.TaskId, out ret);
                return ret;
            }

        }
        public double DrugSumPrice = 0;
        /// <summary>
        /// This is an exclusive upper bound, so 99999999 is accepted and 100000000 is rejected.
        /// </summary>
        private double amountLimit = 1e8;
        public Action<int, string> CloseCallback;
        public InputDrugPriceWindow()
        {
            this.InitializeComponent();

        }

        /// <summary>
        /// Hides Window.ShowDialog, so the overlay exists only when the call goes through an
        /// InputDrugPriceWindow reference. The content first keeps the window's designed size. The
        /// window then stretches over the owner, or maximizes with it, and the content is placed
        /// over a 30% black backdrop. Clicking the backdrop closes the window without setting
        /// DialogResult.
        /// </summary>
        public new bool? ShowDialog()
        {
            var UIContent = this.Content as FrameworkElement;
            UIContent.Width = this.Width;
            UIContent.Height = this.Height;
            Owner = Owner == null ? Application.Current.MainWindow : Owner;
            if (Owner.WindowState == WindowState.Maximized)
                this.WindowState = WindowState.Maximized;
            else
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }
            Border bg = new Border();
            bg.Width = Owner.ActualWidth;
            bg.Height = Owner.ActualHeight;
            bg.Background = Brushes.Black;
            bg.Opacity = 0.3;
            bg.MouseUp += (s, e) => { Close(); };
            // The content is detached from the window before it is added to the grid, because an
            // element can have only one logical parent.
            this.RemoveLogicalChild(UIContent);
            Grid grid = new Grid();
            grid.Children.Add(bg);
            grid.Children.Add(UIContent);
            this.Content = grid;
            return base.ShowDialog();
        }


        /// <summary>
        /// Any key clears tbx_price.Tag. The dot key appends ".", the back key drops the last
        /// character, and any other key appends its label. Repeated dots are therefore only caught
        /// when OK parses the text.
        /// </summary>
        private void numInput_Click(object sender, RoutedEventArgs e)
        {

            if (tbx_price.Tag != null)
                tbx_price.Tag = null;

            Button qButton = e.Source as Button;

            if ((string)qButton.Content == "·")
            {
                tbx_price.AppendText(".");
                return;
            }
            else if ((string)qButton.Content == "回退")
            {
                if (tbx_price.Text.Length > 0)
                {
                    tbx_price.Text = tbx_price.Text.Remove(tbx_price.Text.Length - 1, 1);
                    return;
                }
            }
            else
            {
                tbx_price.AppendText((string)qButton.Content);
            }

        }


        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            double amount = 0;
            // For example, "12.5" is stored and closes the dialog, "100000000" raises the limit
            // prompt, and "1..2" fails TryParse and raises the input-error prompt.
            if (double.TryParse(tbx_price.Text.Trim(), out amount))
            {
                if (amount < amountLimit)
                {
                    DrugSumPrice = amount;
                    this.DialogResult = true;
                    this.Close();
                }
                else
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Modalinstance3.SetPromptText($"输入金额不能超过{amountLimit - 1}", true, "确定", null);
            }
            else
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Modalinstance3.SetPromptText("输入错误", true, "确定", null);
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Modalinstance3.NewClose(false);
        }
    }

}
