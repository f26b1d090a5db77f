/*
 * Ends a Hunan medical-insurance sub-flow by deleting the patient's waiting prescription before
 * moving on. InitResource shows a wait prompt with no close button. A background task then tries
 * the deletion through the YiBao service up to five times, two seconds apart. Back on the UI
 * thread, it sets the SubFlowEnd branch and requests the next step. The flow moves on whether or
 * not the deletion succeeded, and ClearResource closes the prompt windows.
 */
using DradaRio.Service;
using DradaRio.SysPara;
using LORVETRO.Trade.YiBaoService.Entries;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LORVETRO.UI.VirtualStep
{
    public class HunanYBFlowEndStep : StepNodeBase
    {
        /// <summary>
        /// Returns null when the flow resource is missing, is not a WaitConsultPatientModel, or its
        /// lookup throws; in that case no deletion is tried.
        /// </summary>
        public WaitConsultPatientModel PatientInfo
        {
            get
            {
                WaitConsultPatientModel PCD = null;
                try
                {
                    var objData = GetFlowResource("PatientInfo");
                    if (objData != null)
                    {
                        PCD = objData as WaitConsultPatientModel;
                    }
                }
                catch (Exception)
                {
                }
                return PCD;
            }
        }


        public override void InitResource()
        {
            base.InitResource();
            PromptWindow4.InstanceWithBackgroundNoClose.SetPromptText("请稍等");
            Task.Factory.StartNew(() =>
            {
                if (PatientInfo != null)
                {
                    // In the worst case, five failed attempts add about 10 seconds of sleep (5 ×
                    // 2000 ms), because there is also a sleep after the last attempt.
                    for (int i = 0; i < 5; i++)
                    {
                        if (DeleteWaitPres())
                            break;
                        Thread.Sleep(2000);
                    }
                }
                // Navigation is marshalled back to the UI thread because this code runs on the
                // background task.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ConditionNextSkip = "SubFlowEnd";
                    OnNextRequest();
                });
            });
        }


        /// <summary>
        /// Returns true only when the service call returns 0. A nonzero code is logged, and any
        /// exception quietly gives false.
        /// </summary>
        private bool DeleteWaitPres()
        {
            try
            {
                YiBaoShowWaitPresCommonParam yiBaoShowWaitPresCommonParam = new YiBaoShowWaitPresCommonParam
                {
                    id = this.PatientInfo.ConsultCode,
                };
                Result<object> queryResult = new Result<object>();
                if (DradaRio.Service.YiBaoService.Instance.CallService<object>("YiBaoDeleteWaitPres", yiBaoShowWaitPresCommonParam, ref queryResult) != 0)
                {
                    SyreTia.Log.PelveNo.Instance.WriteLog(string.Format("YiBaoDeleteWaitPres ConsultCode:{0} 失败！", this.PatientInfo.ConsultCode));
                }
                else
                {
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        public override void ClearResource()
        {
            base.ClearResource();
            PromptWindow4.CloseAll();
        }
    }
}
