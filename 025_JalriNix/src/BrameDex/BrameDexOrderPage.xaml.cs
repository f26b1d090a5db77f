/*
 * Lists consultation items. A tap prepares the prescription-order page's view model and asks the
 * step flow to move on; the back button asks it to step back.
 */
using LORVETRO.UI.StepNode;
using JalriNix.BrameDex.Common;
using JalriNix.BrameDex.ViewModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalriNix.BrameDex
{
    /// <summary>
    /// BrameDexOrderPage.xaml 的交互逻辑
    /// </summary>
    public partial class BrameDexOrderPage : StepNodeBase
    {
        public PrescriptionOrderPage prescriptionOrderPage;
        public BrameDexOrderPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Pins the list to the page width so that, with horizontal scrolling disabled, item
            // text wraps.
            orderList.Width = this.ActualWidth;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as Border;

            // Each item border's Tag is bound to its item in the template, so the cast recovers
            // the tapped DutyConsultItem.
            DutyConsultItem item = (DutyConsultItem)border.Tag;

            prescriptionOrderPage = new PrescriptionOrderPage();

            PrescriptionOrderVM vm = prescriptionOrderPage.DataContext as PrescriptionOrderVM;

            vm.Item = item;

            BrameDexOrderVM bramedexVm = this.DataContext as BrameDexOrderVM;

            //第一次进去默认传一个对象
            if (vm.order == null)
            {
                BrameDexDrugOrder order = new BrameDexDrugOrder();
                order.unPayDrugType = "";
                order.payDrugType = "";
                order.drugPrice = 0;
                order.drugCount = 0;
                vm.order = order;
            }

            //传一个配送到家留的手机号
            vm.order.userPhone = bramedexVm.userPhone;
            // Item, order and phone are all set on the new page's view model before OnNextRequest,
            // so the next step finds them in place.
            OnNextRequest();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
           OnBackRequest();
        }
    }
}
