/*
 * Hosts the pharmacy kiosk's side menu and the area where each menu entry's sub-flow shows its
 * page. The constructor builds the list of entries from system parameters. A tap on an entry, the
 * first-entry selection in InitResource and a "GoPrescriptionRecords" message all go through
 * OnSelectMenu, which highlights the entry and starts the sub-flow keyed by it. The flow framework
 * then hands pages back through Navigator or NavigatorBusiness, which put them into Container on
 * the UI thread. selectedMenu is the shared state: it keeps the active entry from being restarted,
 * and it is cleared whenever the control's resources are reset.
 */
using BriviNex.Manager;
using SyreTia.DataDefine;
using SyreTia.Log;
using DradaRio;
using DradaRio.Flow;
using DradaRio.SysPara;
using LORVETRO.Flow.FlowControl;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Views;
using LORVETRO.UI.View.Views.DrugstoreCenter;
using GalaSoft.MvvmLight.Messaging;
using JalriNix.DrugstoreCenter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// DrugstoreCenterControl.xaml 的交互逻辑
    /// </summary>
    public partial class DrugstoreCenterControl : StepNodeBase, INavigatorView
    {
        #region 变量
        /// <summary>
        /// Entries in display order, built once in the constructor; the IsChecked value on each
        /// entry drives its highlight in the item template.
        /// </summary>
        List<NaviMenu> Menu;
        /// <summary>
        /// Entry whose sub-flow was started last; null means none is active, so the next
        /// OnSelectMenu call always runs.
        /// </summary>
        NaviMenu selectedMenu;
        RecommendDrugControl recommendDrug;
        ThirdPartyPrescription thirdPartyPrescription;
        About about;
        DrugStoreInfo drugStoreInfo;
        ConsultHistoryControl consultHistory;
        private RegistrationHistory registrationHistory;
        private MedicineOrder medicineOrder;
        private ERPOrderControl erpOrderControl;
        #endregion
        public DrugstoreCenterControl()
        {
            InitializeComponent();
            Menu = new List<NaviMenu>();
            Menu.Add(new NaviMenu() { Title = "处方记录", Icon = "/Home/Image/rcmd.png" });
            // Optional entries depend on system parameters, where 1 means enabled; entries are
            // shown in the order they are added.
            if (SystemParasContainer.Instance["KThirdPrescriptionEnable"] == 1)
                Menu.Add(new NaviMenu() { Title = "更多处方", Icon = "/Home/Image/thirdPartyPrescription.png" });
            // The Jiangsu and WelriRen switches take precedence, so when either is on the HuNan
            // entry is never added, even if its switch is also on.
            if (SystemParasContainer.Instance["KJiangSuMedicalPrescription"] == 1 || SystemParasContainer.Instance["KWelriRenEnable"] == 1)
            {
                Menu.Add(new NaviMenu() { Title = "定点机构处方", Icon = "pack://SiteOfOrigin:,,,/Image/JiangSuMedicalInsurance/定点机构处方.png" });
            }
            else if (SystemParasContainer.Instance["KHuNanMedicalInsuranceEnable"] == 1)
            {
                // Shown under a different title but given the same Key as the Jiangsu title above,
                // so both variants carry one key.
                Menu.Add(new NaviMenu() {  Title = "属地处方", Key = "定点机构处方", Icon = "pack://SiteOfOrigin:,,,/Image/JiangSuMedicalInsurance/定点机构处方.png" });
            }
            Menu.Add(new NaviMenu() { Title = "咨询历史", Icon = "/Home/Image/history.png" });
            var kDTPDurgstoreEnable = ParasConditionContainer.Instance["KDTPDurgstoreEnable"];
            // Enabled only when the parameter has at least one condition and its value, as a
            // string, equals the first condition's ifValue.
            if (kDTPDurgstoreEnable != null && kDTPDurgstoreEnable.paraConditions != null && kDTPDurgstoreEnable.paraConditions.Count > 0 && string.Equals(kDTPDurgstoreEnable.ParaValue.ToString(), kDTPDurgstoreEnable.paraConditions[0].ifValue))
                Menu.Add(new NaviMenu() { Title = "定药订单", Icon = "/Home/Image/MedicineOrder.png" });
            Menu.Add(new NaviMenu() { Title = "药店信息", Icon = "/Home/Image/drugstore.png" });

            // Top-up and the about page are both left out for BrameDex business; top-up also needs
            // KERPLinkPayEnable set to 1.
            if (SystemParasContainer.Instance["KERPLinkPayEnable"] == 1 && !ParasConditionContainer.Instance.IsBrameDexBusiness)
            {
                Menu.Add(new NaviMenu() { Title = "充值缴费", Icon = "/Home/Image/attendance.png" });
            }

            if (!ParasConditionContainer.Instance.IsBrameDexBusiness)
                Menu.Add(new NaviMenu() { Title = "关于软件", Icon = "/Home/Image/about.png" });
            menu.ItemsSource = Menu;
        }

        private void navimenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Staff exit: the main window gives up Topmost so the password input can appear above it,
        /// then regains Topmost unless the IsTopmost setting is "0". An empty result, as from
        /// cancelling, does nothing. The fixed exit string shuts the app down, and any other text
        /// shows a wrong-password prompt.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Application.Current.MainWindow.Topmost = false;
                var input = AnswerInputProxy.Instance.InputFrom;
                input.TopMost = true;
                input.InitViewParas("请输入密码", 0, "");
                var result = input.GetResultText();
                Application.Current.MainWindow.Topmost = true;
                if (AppFunctionConfigSetting.GetValue("IsTopmost").Equals("0")) Application.Current.MainWindow.Topmost = false;
                if (!string.IsNullOrEmpty(result))
                {
                    if (result.Equals("<exit-password>"))
                        Application.Current.Shutdown();
                    else
                        MainWindow.kPromptBox.SetPromptText("密码错误！");
                }
            }
            catch (Exception ec)
            {
                // On any failure the same Topmost restore runs, so the main window is not left
                // below other windows.
                App.OSSLog.Info(ec.ToString());
                Application.Current.MainWindow.Topmost = true;
                if (AppFunctionConfigSetting.GetValue("IsTopmost").Equals("0")) Application.Current.MainWindow.Topmost = false;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void navimenu_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking it handled stops the window from being pushed when touch panning reaches the
            // end of the list.
            e.Handled = true;
        }

        public override void InitResource()
        {
            base.InitResource();
            // ExcuteMainFlowNode is the mode OnSelectMenu uses when it returns here before
            // starting another sub-flow; in that case the current selection is kept instead of
            // jumping back to the first entry.
            if (RedrectMode != FlowRedrectMode.ExcuteMainFlowNode)
            {
                // Cleared first so that OnSelectMenu does not skip the first entry as already
                // selected.
                selectedMenu = null;
                if (Menu != null && Menu.Count > 0)
                {
                    OnSelectMenu(Menu[0]);
                }
            }
            // Unregistering before registering keeps a single handler, however often InitResource
            // runs.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<object>(this, "GoPrescriptionRecords");
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "GoPrescriptionRecords", obj =>
            {
                PelveNo.Instance.WriteLog($"DrugstoreCenterControl InitResource Messenger GoPrescriptionRecords", PelveNoTypeEnum.Ins);
                StartFlow("处方记录");
            });
        }

        public override void ClearResource()
        {
            base.ClearResource();
            // Without this, coming back and choosing the entry that was last active would be
            // ignored by OnSelectMenu.
            selectedMenu = null;
        }

        public void NavigatorBusiness(object userControl, string businessName)
        {
            // Content is set on the UI thread whatever thread the flow calls from; null is ignored
            // and the same control is not assigned again.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (userControl != null)
                {
                    if (Container.Content != userControl)
                        Container.Content = userControl;
                }
            });
        }
        /// <summary>
        /// Same as NavigatorBusiness, without a business name.
        /// </summary>
        public void Navigator(object userControl)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (userControl != null)
                {
                    if (Container.Content != userControl)
                        Container.Content = userControl;
                }
            });
        }



        public string ParentNavigatorName { get; set; }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            // Tag holds the NaviMenu that the item template is bound to.
            if (element?.Tag == null) return;
            NaviMenu menu = element.Tag as NaviMenu;
            if (menu == null)
            {
                PelveNo.Instance.WriteLog("DrugstoreCenterControl Grid_MouseLeftButtonUp selectedMenu==null", PelveNoTypeEnum.Ins);
                return;
            }
            OnSelectMenu(menu);
        }

        public void OnSelectMenu(NaviMenu themenu)
        {
            // Null entries, entries without a title and a repeat of the active title are ignored,
            // so tapping the current entry does not restart its flow.
            if ((themenu != null && themenu.Title != null) && (!themenu.Title.Equals(selectedMenu?.Title)))
            {
                selectedMenu = themenu;
                SetBackGround(selectedMenu);
                // When the current driver's parent flow is the one named "药店中心", the driver first
                // returns to it, so the new sub-flow starts from that parent.
                if (FlowDriverManager.Instance.CurrentFlowDriver.ParentControlDiver?.CurAssembleFlow.AssembleName == "药店中心")
                {
                    FlowDriverManager.Instance.ReturnToParentFlow(FlowRedrectMode.ExcuteMainFlowNode);
                }
                FlowDriverManager.Instance.StartSubFlow(selectedMenu.GetKey());
            }
        }

        /// <summary>
        /// The entry with the same title is checked and every other entry is unchecked; a null menu
        /// unchecks them all. The XAML trigger turns the checked entry grey.
        /// </summary>
        public void SetBackGround(NaviMenu menu)
        {
            if (Menu != null)
            {
                foreach (var m in Menu)
                {
                    if (!m.Title.Equals(menu?.Title))
                    {
                        m.IsChecked = false;
                    }
                    else
                    {
                        m.IsChecked = true;
                    }
                }
            }
        }


        /// <summary>
        /// Selects the first entry whose Title matches; when none matches, nothing happens. The
        /// GoPrescriptionRecords message uses this to open prescription records.
        /// </summary>
        private void StartFlow(string title)
        {
            if (Menu?.Count <= 0) return;
            foreach (var menu in Menu)
            {
                var key = !string.IsNullOrEmpty(menu.Key) ? menu.Key : menu.Title.ToString();
                if (menu.Title == title)
                {
                    OnSelectMenu(menu);
                    break;
                }
            }
        }
    }
}
