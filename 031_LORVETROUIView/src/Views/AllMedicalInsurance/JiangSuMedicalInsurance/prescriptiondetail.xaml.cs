/*
 * Shows a prescription and its drugs for a task ID, and offers back, refresh and QR code buttons.
 * InitResource picks the ID, puts it on a new JiangSuYiBaoPrescriptionDetailViewModel, binds that
 * model and asks it to load. The QR button turns the same ID into a QR image, stores it as a flow
 * resource and moves on. The refresh button is locked for a countdown driven by a timer that
 * ClearResource disposes.
 */
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.Business;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.UI.StepNode;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LORVETRO.UI.View.Views.AllMedicalInsurance.JiangSuMedicalInsurance
{
    /// <summary>
    /// PrescriptionDetail.xaml 的交互逻辑
    /// </summary>
    public partial class PrescriptionDetail : StepNodeBase
    {
        private JiangSuYiBaoPrescriptionDetailViewModel vm;
        private System.Threading.Timer timer;

        public string TaskId
        {
            get { return GetFlowResource("TaskId")?.ToString(); }
        }

        public bool IsWelriRenBusiness
        {
            get
            {
                bool r = false;
                // A missing value gives false. A stored value that is not a bool makes the cast
                // throw, and the empty catch also turns that into false.
                try
                {
                    var data = GetFlowResource("IsWelriRenBusiness");
                    if (data != null)
                    {
                        r = (bool)data;
                    }
                }
                catch
                {
                }
                return r;
            }
        }

        public PrescriptionDetail()
        {
            InitializeComponent();
        }

        public override void InitResource()
        {
            base.InitResource();

            vm = new JiangSuYiBaoPrescriptionDetailViewModel();

            // The ID is set before the model is bound and before GetPrescriptionAndDrugs is
            // called, so the model already carries it when it is asked to load.
            SetDatacontextTaskId(ref vm);

            this.DataContext = vm;

            vm.GetPrescriptionAndDrugs();

            drugStoreNameText.Text = RequestCachData.Instance.storeName;

            backBtn.Content = ConsultBusinessDmn.Instance.BusinessType == JalriNix.EntryType.ZiJunJianGou ? "返回" : "首页";
        }

        private void SetDatacontextTaskId(ref JiangSuYiBaoPrescriptionDetailViewModel vm)
        {
            try
            {
                string taskId = null;
                // In this mode the ID comes from the presId on ConsultBusinessDmn's
                // yiBaoTerminalData, which WelriRenParseScanData fills from scan data. Otherwise
                // it comes from the TaskId flow resource.
                if (IsWelriRenBusiness)
                {
                    // 银海商保模式下，用这个参数
                    taskId = ConsultBusinessDmn.Instance.yiBaoTerminalData?.presId.ToString();
                }
                else
                {
                    taskId = TaskId;
                }

                // A missing ID leaves vm.TaskId as it was. A presId of 0 gives "0" and a TaskId of
                // 0, which the QR button then rejects. A non-numeric ID makes long.Parse throw,
                // and the empty catch also leaves TaskId unset.
                if (!string.IsNullOrEmpty(taskId))
                {
                    vm.TaskId = long.Parse(taskId);
                }
            }
            catch { }
        }

        public override void ClearResource()
        {
            base.ClearResource();

            // With vm null, a later QR click shows the missing-ID prompt instead of using a
            // released model.
            vm = null;
            timer?.Dispose();
        }

        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            OnNextRequest();
            return;
        }

        private void StepNodeBase_Loaded(object sender, RoutedEventArgs e)
        {
            refreshBtn.IsEnabled = true;
            refreshBtn.Content = "刷新";
        }

        // 刷新按钮防抖动
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            refreshBtn.IsEnabled = false;

            // The timer callback captures countDown and shares it across ticks. The first tick
            // fires at once and shows 15, and each second after shows one less. The tick that
            // finds 0, about 15 seconds in, re-enables the button and disposes the timer.
            int countDown = 15;
            timer = new Timer((object s) =>
            {
                if (countDown <= 0)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        refreshBtn.IsEnabled = true;
                        refreshBtn.Content = "刷新";
                    }));
                    timer?.Dispose();
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        refreshBtn.Content = countDown;
                    }));
                }

                countDown--;

            }, null, 0, 1000);
        }

        // 二维码按钮
        private void QrcodeShowBtn_Click(object sender, RoutedEventArgs e)
        {
            // A TaskId of 0 or less means no ID was set, so the user is told and the flow stays on
            // this page.
            if (vm == null || vm.TaskId <= 0)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("缺少处方ID", "ShowErrorPrompt");
                return;
            }


            GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                var data = QrcodeHelper.CreateQrCode(vm.TaskId.ToString(), 128, 128);
                this.SetFlowResource("QrcodeImage", data);
                ConditionNextSkip = "处方详情-二维码";
                OnNextRequest();
            }));
        }
    }
}
