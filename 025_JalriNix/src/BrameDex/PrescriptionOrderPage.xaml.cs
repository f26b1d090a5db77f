/*
 * Drives the prescription order step. A "CheckMoney" message carrying an amount turns the pay
 * button on or off. The pay click totals the order, records which prescription sale types the
 * order's paid types do not cover, and opens the payment window with that order. The back button
 * hands control back to the step container.
 */
using GalaSoft.MvvmLight.Messaging;
using JalriNix.BrameDex.Common;
using JalriNix.BrameDex.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace JalriNix.BrameDex
{
    /// <summary>
    /// PrescriptionOrderPage.xaml 的交互逻辑
    /// </summary>
    public partial class PrescriptionOrderPage : LORVETRO.UI.StepNode.StepNodeBase
    {
        public PrescriptionOrderPage()
        {
            InitializeComponent();

            Messenger.Default.Register<double>(this, "CheckMoney", CheckSubmit);
            
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PrescriptionOrderVM;
            var prescriptionInfo = vm.PrescriptionInfo;
            var order = vm.order;
            // The total is recomputed on every click, so it follows the current drug and courier
            // prices.
            order.totalMoney = order.drugPrice + order.courierPrice;
            var sb = new System.Text.StringBuilder();
            foreach (var item in vm.PrescriptionInfo.PrescriptList)
            {
                string itemType=item.vSaleType.ToString();
                int index = order.payDrugType.IndexOf(itemType);
                // This is a substring test on payDrugType: with payDrugType "1#2" and items of
                // types 1 and 3, only 3 is appended, giving "#3". A missing type that appears
                // twice is appended twice.
                if (order.payDrugType.IndexOf(item.vSaleType.ToString()) < 0)
                    sb.Append("#" + item.vSaleType);
            }
            string s = sb.ToString();
            // Only the leading separator is dropped, so "#3#5" becomes "3#5"; an empty result
            // stays empty.
            if (s.IndexOf('#')==0)
            {
                s=s.Remove(0,1);
            }
            order.unPayDrugType = s;
            BramedexDrugPayWindow payWindow = new BramedexDrugPayWindow(prescriptionInfo, order);
            payWindow.Show();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.OnBackRequest();
        }

        public void CheckSubmit(double money)
        {
            // Zero or negative amounts disable the button and grey it out.
            if (money > 0)
            {
                zhifu.IsEnabled = true;
                zhifu.Background = new SolidColorBrush() {Color = System.Windows.Media.Color.FromRgb(255, 95, 90)};
            }
            else
            {
                zhifu.IsEnabled = false;
                zhifu.Background = new SolidColorBrush()
                {
                    Color = System.Windows.Media.Color.FromRgb(199,200,205)
                };
            }
        }
    }
}
