/*
 * Decides whether a consultation may go ahead under store fee controls, picking a path from the
 * flow value ControlCostType. Value 1 checks the ERP monthly bill, arrears and package usage.
 * Value 2 queries medical-insurance cost info. Any other value moves straight on. Both checks
 * fetch data on a background task, then return to the UI thread to show prompts or modal reminders
 * and call OnNextRequest or OnBackRequest. Reminder windows are owned by the doctor detail window
 * when that flow resource exists, and are kept in fields so ClearResource can close them. A failed
 * fetch can still allow consultation if the last success lies within GetStoreCostTimeInterval
 * minutes.
 */
using SyreTia.Log;
using DradaRio;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Service;
using DradaRio.Store;
using DradaRio.User;
using LORVETRO.Trade;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Common;
using LORVETRO.UI.View.Views;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 检查套餐费用及使用情况(初始化360)
    /// </summary>
    public class CheckFeeAndUsage : StepNodeBase
    {
        /// <summary>
        /// Arrears reminder, recreated on each check after closing any still-active previous
        /// instance.
        /// </summary>
        private ReminderOfArrearsWindow feeReminderWindow;
        private PackageFeeReminderWindow usedCountrReminderWindow;
        /// <summary>
        /// Doctor chosen earlier in the flow, or null when the resource is missing; unlike
        /// DoctorDetailWindow, a failed cast is not caught here.
        /// </summary>
        public DoctorInfo DoctorInfo
        {
            get
            {
                DoctorInfo doctorInfo = null;
                object res = GetFlowResource("DoctorInfo");
                if (res != null)
                {
                    doctorInfo = (DoctorInfo)res;
                }
                return doctorInfo;
            }
        }

        /// <summary>
        /// Used as owner for the reminder dialogs; any failure reading or casting the resource
        /// yields null, and the dialogs are then shown without an owner.
        /// </summary>
        public Window DoctorDetailWindow
        {
            get
            {
                Window window = null;
                try
                {
                    object res = GetFlowResource("DoctorDeatilWindow");
                    if (res != null)
                    {
                        window = (Window)res;
                    }
                }catch(Exception) { }
                return window;
            }
        }

        public override void InitResource()
        {
            base.InitResource();
            // When present, the flow value overwrites the shared BusinessControlCostType; the
            // current shared value is passed as the fallback.
            ControlCostDmn.Instance.BusinessControlCostType = StepNodeUtil.GeIntFlowValue(this, "ControlCostType", ControlCostDmn.Instance.BusinessControlCostType);
            if (ControlCostDmn.Instance.BusinessControlCostType == 1)
            {
                OnErpControlCost();
            }
            else if (ControlCostDmn.Instance.BusinessControlCostType == 2)
            {
                OnYiBaoControlCost();
            }
            else
            {
                OnNextRequest();
            }
        }

        private void OnErpControlCost()
        {
            StoreERPInfo erpInfo = StoreInfoDmn.Instance.storeERPInfo;
            Task.Factory.StartNew(() =>
            {
                // Bill data is fetched only if an earlier fetch has not already succeeded, so a
                // repeated check reuses the earlier result.
                if (!erpInfo.IsGetMonthlyBillDataSuccess)
                {
                    StoreInfoDmn.Instance.storeERPInfo.IsGetMonthlyBillDataSuccess = StoreInfoDmn.Instance.getMonthlyBill();
                }
                bool isContinue = false;
                // Invoke is synchronous, so the background task waits here while the failure
                // prompt or arrears dialog is handled; isContinue becomes true only when the user
                // may go on.
                DispatcherHelper.UIDispatcher.Invoke(new Action(() => {
                    if (!erpInfo.IsGetMonthlyBillDataSuccess)
                    {
                        // The message combines store name, machine id and the specific failure
                        // reason, or a generic one. It ends by asking the user to contact an
                        // administrator when IsGetMonthlyBillSuccess is set, and otherwise to
                        // consult again.
                        string msg = RequestCachData.Instance.storeName + "\n(" + RequestCachData.Instance.MacId + ")\n" +
                                (string.IsNullOrEmpty(StoreInfoDmn.Instance.PartFailReason) ? "套餐信息获取失败" : StoreInfoDmn.Instance.PartFailReason) + ",";
                        msg += StoreInfoDmn.Instance.storeERPInfo.IsGetMonthlyBillSuccess ? "请联系管理员" : "请再次咨询。";
                        PromptWindow2.Instance.SetPromptText(msg,true);
                        OnBackRequest();
                        return;
                    }

                    if (ReminderOfArrearsWindow.IsArrearsAndPrompt())
                    {
                        // Close a previous reminder that is still active before replacing it, so
                        // the old one does not linger.
                        if (feeReminderWindow?.IsActive ?? false)
                        {
                            feeReminderWindow.Close();
                        }
                        feeReminderWindow = new ReminderOfArrearsWindow();
                        if (DoctorDetailWindow != null)
                        {
                            feeReminderWindow.Owner = DoctorDetailWindow;
                        }
                        // Any result other than true, including the window simply being closed,
                        // sends the flow back.
                        if (feeReminderWindow.ShowDialog() != true)
                        {
                            OnBackRequest();
                            return;
                        }
                    }
                    isContinue = true;
                }));
                // Stop here when the UI part went back; otherwise fetch usage data while still off
                // the UI thread.
                if (!isContinue) return;

                // 0 means success or that no ERP call was needed; nonzero codes are judged by
                // IsShowGetStoreCostFailedPrompt.
                int getCostResult = 0;
                if (erpInfo.IsNeedCallErp)
                {
                    getCostResult = StoreInfoDmn.Instance.GetStoreCostInfo();
                }
            
                DispatcherHelper.CheckBeginInvokeOnUI(() => {
                    // Doctors with jobType 3 skip the usage checks entirely, even when fetching
                    // usage failed.
                    if (DoctorInfo?.jobType == 3)
                    {
                        OnNextRequest();
                        return;
                    }


                    if (IsShowGetStoreCostFailedPrompt(getCostResult))
                    {
                        PromptWindow2.Instance.SetPromptText("获取套餐使用数据失败，请重新咨询！",true);
                        OnBackRequest();
                        return;
                    }
                    if (PackageFeeReminderWindow.IsPrompt())
                    {
                        if (usedCountrReminderWindow?.IsActive ?? false)
                        {
                            usedCountrReminderWindow.Close();
                        }
                        usedCountrReminderWindow = new PackageFeeReminderWindow();
                        if (DoctorDetailWindow != null)
                        {
                            usedCountrReminderWindow.Owner = DoctorDetailWindow;
                        }
                        if (usedCountrReminderWindow.ShowDialog() != true)
                        {
                            OnBackRequest();
                            return;
                        }
                    }
                    OnNextRequest();
                });
            });
        }


        /// <summary>
        /// Returns true when a fetch failure must block consultation. Example: 0 gives false; -1
        /// gives false only if the last successful fetch was within GetStoreCostTimeInterval
        /// minutes; any other code, such as -2, gives true.
        /// </summary>
        public bool IsShowGetStoreCostFailedPrompt(int getCostResult)
        {
            if (getCostResult == 0)
            {
                return false;
            }
            PelveNo.Instance.WriteLog(" 获取套餐使用情况失败");
            if (getCostResult != -1)
            {
                return true;
            }
            if(!IsCanConsultWhenCallFailed(StoreInfoDmn.Instance.lastGetStoreCostTime))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Tries up to three times, one second apart, to fetch insurance cost info and records the
        /// time of the first success; the decision is then made on the UI thread.
        /// </summary>
        private void OnYiBaoControlCost()
        {
            Task.Factory.StartNew(() =>
            {

                for(int i = 0; i < 3; i++)
                {
                    ControlCostDmn.Instance.YiBaoCostInfo = ErpService.Instance.getYibaoStorePay();
                    if (ControlCostDmn.Instance.YiBaoCostInfo != null)
                    {
                        ControlCostDmn.Instance.lastGetYiBaoCostInfoTime = DateTime.Now;
                        break;
                    }
                    Thread.Sleep(1000);
                }


                DispatcherHelper.CheckBeginInvokeOnUI(() => {
                    // Nothing was fetched: allow consultation if the previous success is recent
                    // enough, otherwise prompt and go back.
                    if (ControlCostDmn.Instance.YiBaoCostInfo == null)
                    {
                        if (IsCanConsultWhenCallFailed(ControlCostDmn.Instance.lastGetYiBaoCostInfoTime))
                        {
                            OnNextRequest();
                            return;
                        }
                        PromptWindow4.Instance.SetPromptText("获取费用数据失败，请重新咨询或联系管理员！",true);
                        OnBackRequest();
                        return;
                    }
                    
                    // A negative returnCode is a refusal from the service, and its msg is shown
                    // as-is.
                    if (ControlCostDmn.Instance.YiBaoCostInfo.returnCode < 0)
                    {
                        PromptWindow4.Instance.SetPromptText(ControlCostDmn.Instance.YiBaoCostInfo.msg, true);
                        OnBackRequest();
                        return;
                    }

                    // A service message other than the verification-success text is shown, and the
                    // step advances either way.
                    ShowConfirmWindowIfMsgNotNull(GetServiceMsg());
                    OnNextRequest();

                });

            });
        }

        private void ShowConfirmWindowIfMsgNotNull(string msg)
        {
            if (msg == null)
                return;
            PromptWindow4.Modalinstance2.SetPromptText(msg);
        }

        /// <summary>
        /// Returns the service message unless it is empty or contains the verification-success
        /// text; null suppresses the popup.
        /// </summary>
        private static string GetServiceMsg()
        {
            if (!string.IsNullOrEmpty(ControlCostDmn.Instance.YiBaoCostInfo.msg) &&
                !ControlCostDmn.Instance.YiBaoCostInfo.msg.Contains("验证成功"))
            {
                return ControlCostDmn.Instance.YiBaoCostInfo.msg;
            }
            return null;
        }



        /// <summary>
        /// True when at most GetStoreCostTimeInterval minutes have passed since the given time.
        /// Example: with an interval of 5, a success 3 minutes ago gives true and one 7 minutes ago
        /// gives false.
        /// </summary>
        private bool IsCanConsultWhenCallFailed(DateTime lastGetStoreCostTime)
        {
            return (DateTime.Now - lastGetStoreCostTime).TotalMinutes <= StoreInfoDmn.Instance.GetStoreCostTimeInterval;
        }

        /// <summary>
        /// Closes any reminder dialogs that may still be open when the flow leaves this step.
        /// </summary>
        public override void ClearResource()
        {
            base.ClearResource();
            feeReminderWindow?.Close();
            usedCountrReminderWindow?.Close();
        }
    }
}
