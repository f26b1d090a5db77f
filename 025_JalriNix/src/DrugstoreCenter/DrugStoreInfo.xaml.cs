/*
 * Shows the store name, address and phone from app settings, plus the kiosk's IP address, each
 * read once when the control is constructed.
 */
using LORVETRO.UI.StepNode;
using System.Windows;
using System.Windows.Controls;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// DrugStoreInfo.xaml 的交互逻辑
    /// </summary>
    public partial class DrugStoreInfo : StepNodeBase
    {
        public DrugStoreInfo()
        {
            InitializeComponent();
            drugStoreName.Text = AppConfigSetting.GetValue("storeName");
            address.Text = AppConfigSetting.GetValue("storeAddress");
            phone.Text = AppConfigSetting.GetValue("storeTel");
            ip.Text = MainWindow.kIpAddress;
        }
    }
}
