/*
 * Home step that lists waiting patients. Picking one stores that patient in the flow and advances,
 * and another button advances on the 医生状态 branch. The refresh button stays disabled until a
 * "GetYiBaoShowWaitPresListEnd" message arrives.
 */
using DradaRio.Prescription;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyreTia.Log;
using LORVETRO.Trade.YiBaoService.Entries;
using LORVETRO.UI.View.Common;
using LORVETRO.UI.View.Views.Home;

namespace LORVETRO.UI.View.Views.AllMedicalInsurance.HuNanMedicalInsurance
{
    public partial class HuNanYBHome : StepNodeBase
    {
        private const int QrcodeBackDataType = 6;
        public HuNanYBHome()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化当前界面的Flow节点后,必要的资源
        /// </summary>
        public override void InitResource()
        {
            base.InitResource();

            // Registered here and removed in ClearResource, so the handler is live only between
            // the two calls.
            Messenger.Default.Register<string>(this, "GetYiBaoShowWaitPresListEnd", OnGetYiBaoShowWaitPresListEnd);
        }

        /// <summary>
        /// 界面被关闭前,需要清理资源
        /// </summary>
        public override void ClearResource()
        {
            base.ClearResource();

            Messenger.Default.Unregister<string>(this, "GetYiBaoShowWaitPresListEnd", OnGetYiBaoShowWaitPresListEnd);
        }

        private void WaitConsultPatient_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's Tag carries the patient. If it is not a
            // WaitConsultPatientModel, both flow values become null and the flow still advances.
            var tag = ((FrameworkElement)sender).Tag as WaitConsultPatientModel;
            var tagStr = tag?.IdCardNo;
            SetFlowResource("IdNumberVerificationText", tagStr);
            SetFlowResource("PatientInfo", tag);
            OnNextRequest();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // ConditionNextSkip is set before OnNextRequest so that the advance carries this
            // condition.
            ConditionNextSkip = "医生状态";
            OnNextRequest();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Only disables the button; OnGetYiBaoShowWaitPresListEnd enables it again whatever
            // the message text.
            refreshBtn.IsEnabled = false;
        }

        /// <summary>
        /// 获取待问诊人员名单请求结束消息
        /// </summary>
        /// <param name="msg"></param>
        private void OnGetYiBaoShowWaitPresListEnd(string msg)
        {
            refreshBtn.IsEnabled = true;
        }
    }
}
