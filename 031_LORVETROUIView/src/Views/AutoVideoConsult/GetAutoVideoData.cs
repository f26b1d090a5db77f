/*
 * Asks the service for a doctor for an automatic video consult, based on the current quick
 * prescription data, and records that doctor for later steps. The service call runs on a
 * background task with retries, and its outcome is handled on the UI thread. Success stores the
 * result and a DoctorInfo and takes the named branch. Failure shows a prompt and moves on without
 * choosing a branch.
 */
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using DradaRio;
using DradaRio.Business;
using DradaRio.Service;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.UI.StepNode;
using JalriNix;
using APPMWebService = DradaRio.Service.APPMWebService;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
namespace LORVETRO.UI.View.Views.AutoVideoConsult
{
    public class GetAutoVideoData : StepNodeBase
    {
        public string ScanBackData
        {
            get { return GetFlowResource("ScanBackData")?.ToString(); }
        }

        public override void InitResource()
        {
            base.InitResource();

            // The prescription data is read once on the calling thread, and every retry uses the
            // object read here.
            var data = DradaRio.Business.QuickPrescriptionBusinessDmn.Instance.QuickPrescriptionData;
            Task.Factory.StartNew(() =>
            {
                ChooseCVideoDoctorData chooseCVideoDoctorData = null;
                // Up to three calls are made, and each call that returns null is followed by a
                // one-second pause, the last one included. A total failure therefore takes about
                // three seconds plus the call time.
                for (var i = 3; i > 0; i--)
                {
                    chooseCVideoDoctorData = ChooseCVideoDoctor(data);

                    if (chooseCVideoDoctorData != null || i <= 0)
                        break;

                    Thread.Sleep(1000);
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (chooseCVideoDoctorData == null)
                    {
                        PelveNo.Instance.WriteLog($"自动视频咨询，调接口失败。");
                        LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText($"获取医生失败", true);

                        // This path leaves ConditionNextSkip as it is, so the video branch is not
                        // chosen.
                        OnNextRequest();
                        return;
                    }

                    // 保存数据
                    this.SetFlowResource("CVideoDoctorData", chooseCVideoDoctorData);

                    // DoctorInfo carries only the account and name from the result.
                    DoctorInfo doctorData = new DoctorInfo();
                    doctorData.account = chooseCVideoDoctorData.account;
                    doctorData.fullName = chooseCVideoDoctorData.name;
                    this.SetFlowResource("DoctorInfo", doctorData);

                    ConditionNextSkip = "自动视频";
                    OnNextRequest();
                }));
            });
        }

        public ChooseCVideoDoctorData ChooseCVideoDoctor(QuickPrescriptionData<PcDrug> data)
        {
            try
            {
                var para = new ChooseCVideoDoctorParam();
                // Only consult types 3 and 5 are handled: 3 sends type 0 and 5 sends type 1. Any
                // other value is logged and yields null without calling the service.
                if (data.consultType == 3)      // 图文
                    para.type = 0;
                else if (data.consultType == 5) // 视频
                    para.type = 1;
                else
                {
                    PelveNo.Instance.WriteLog($"错误的处方类型 consultType={data.consultType}");
                    return null;
                }
                // A chainId or storeID that isn't numeric makes long.Parse throw. The catch logs
                // it and returns null, which counts as a failed try.
                para.chainId = long.Parse(RequestCachData.Instance.chainId);
                para.storeId = long.Parse(RequestCachData.Instance.storeID);


                Result<ChooseCVideoDoctorData, object> resultJson = new Result<ChooseCVideoDoctorData, object>();
                int res = APPMWebService.Instance.CallService<ChooseCVideoDoctorData, object>("APPMWebService", "ChooseCVideoDoctor", para, ref resultJson);
                if (res != 0)
                {
                    return null;
                }

                // A non-zero code from CallService, or a result lacking either account or
                // videoUrl, gives null, so the caller tries again.
                if (resultJson.result == null || string.IsNullOrEmpty(resultJson.result.account) || string.IsNullOrEmpty(resultJson.result.videoUrl))
                {
                    PelveNo.Instance.WriteLog($"ChooseCVideoDoctor 没有获取到数据 account={resultJson.result?.account},url={resultJson.result?.videoUrl}");
                    return null;
                }

                return resultJson.result;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"ChooseCVideoDoctor  异常", ex);
            }

            return null;
        }
    }
}
