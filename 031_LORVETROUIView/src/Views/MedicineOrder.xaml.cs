/*
 * Code-behind for the medicine-order lookup screen, handling only view events. The phone box is
 * filled from a phone-entry dialog. Each order row's button opens a logistics dialog for that
 * row's order id. List selection events and touch boundary feedback are marked handled so they go
 * no further.
 */
using DradaRio.Business;
using DradaRio.User;
using LORVETRO.Trade.ERP.Entries;
using LORVETRO.UI.View.Mode.DTP;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.View.Views.DrugstoreCenter;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.StepNode;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// MedicineOrder.xaml 的交互逻辑
    /// </summary>
    public partial class MedicineOrder : StepNodeBase
    {
        public MedicineOrder()
        {
            InitializeComponent();
            // The view model sends false when an order lookup fails.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<bool>(this, "dtpGetOrder", ok =>
            {
                PromptWindow2.Modalinstance.SetPromptText("查询订单失败!");
            });
        }

        private void logisticsBtn_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag carries the row's MedicineOrderItem; if the Tag holds
            // anything else, the cast yields null and no dialog opens.
            var item = (sender as Button).Tag as MedicineOrderItem;
            if (item != null)
            {
                DtpLogistics showWin = new DtpLogistics(item.OrderId);
                showWin.ShowDialog();
            }
        }

        public void InputCond(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PhoneValidateWindow numberInputWindwo = new PhoneValidateWindow();
            // The box takes whatever GetPhone returns and replaces any earlier number.
            PhoneTBX.Text = numberInputWindwo.GetPhone();
            // Focus moves to the find button and then back to the box, so the box loses focus
            // once; a Text binding with WPF's default trigger pushes its value to the source at
            // that moment.
            findBtn.Focus();
            PhoneTBX.Focus();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The box and the view model's phone are cleared on every load, so a number from an
            // earlier visit is neither shown nor searched again.
            PhoneTBX.Text = "";
            PhoneTBX.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled stops the selection change from bubbling to parent
            // handlers.
            e.Handled = true;
        }

        private void ListBox_Selected(object sender, RoutedEventArgs e)
        {
        }

        private void ItemsControl_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling this suppresses the window shift WPF applies when a touch pan reaches the
            // end of the scrollable area.
            e.Handled = true;
        }
    }
}
