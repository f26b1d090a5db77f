/*
 * Acts as a flow step that checks, as soon as its resources are set up, whether the current
 * patient's online inquiry order can go ahead. InitResource runs the check on a worker task:
 * IsEnableConsult makes up to three GetInquiryStatus calls, each a signed HTTP request built from
 * config values and the patient's order and hospital ids. The result is marshalled back to the UI
 * dispatcher. Success moves the flow forward; failure shows the error text in a prompt and moves
 * the flow back.
 */
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.Store;
using LORVETRO.Trade.FTHuNanMIService.Entries;
using LORVETRO.Trade.FTHuNanMIService.Entries.ResponseEntry;
using LORVETRO.Trade.FTHuNanMIServiceImp;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LORVETRO.UI.View.Views.AllMedicalInsurance.HuNanMedicalInsurance
{
    public class IsHuNanMIOrderAvailable : StepNodeBase
    {
        /// <summary>
        /// 患者信息
        /// </summary>
        public WaitConsultPatientModel PatientInfo
        {
            get
            {
                // Returns null when the flow has no "PatientInfo" resource or it holds another
                // type; exceptions from the lookup are swallowed.
                WaitConsultPatientModel stepModel = null;
                try
                {
                    object res = GetFlowResource("PatientInfo");
                    if (res != null)
                    {
                        stepModel = res as WaitConsultPatientModel;
                    }

                }
                catch (System.Exception)
                {
                }
                return stepModel;
            }
        }
        public override void InitResource()
        {
            base.InitResource();

            // The retries sleep between attempts, so they run off the UI thread; only the flow
            // navigation is posted back to the dispatcher.
            Task.Factory.StartNew(() => {
                string errorMsg = null;
                bool isCanConsult = IsEnableConsult(ref errorMsg);
                DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() => { 
                    if (isCanConsult)
                    {
                        OnNextRequest();
                        return;
                    }
                    // errorMsg holds the text set by the last failed attempt.
                    PromptWindow4.Instance2.SetPromptText(errorMsg, false, null, null, null, null);
                    OnBackRequest();
                }));
            });
        }

        private bool GetInquiryStatus(ref string errorMsg)
        {
            try
            {
                DateTime now = default(DateTime);
                // When the cached remote time cannot be fetched, the local clock is used for the
                // timestamp.
                if (!StoreInfoDmn.Instance.GetCacheRemoteTime(ref now, 1, 10000))
                {
                    now = DateTime.Now;
                }
                GetInquiryStatusParam transrecords = new GetInquiryStatusParam { inquiryOrderId = PatientInfo.ThirDId };
                Result<InquiryStatus> result = new Result<InquiryStatus>();
                Dictionary<string, string> config = new Dictionary<string, string>();
                config.Add("appid", ConfigSetting.GetValue("\\Config\\Data\\Config.xml", "HuNanYiBaoAppid"));
                config.Add("appkey", ConfigSetting.GetValue("\\Config\\Data\\Config.xml", "HuNanYiBaoAppkey"));
                config.Add("timestamp", DateTimeHelper.GetTimeStamp(now).ToString());
                config.Add("secret", ConfigSetting.GetValue("\\Config\\Data\\Config.xml", "HuNanYiBaoSecret"));
                // The MD5 sign covers only appid, appkey, timestamp and secret, because hospitalId
                // and the optional flag are added after it is computed.
                var sParamsOrigin = FTHuNanMIHttpWebService.sortParams(FTHuNanMIHttpWebService.filterParam(config));
                string sign = MD5Deal.GetStringSourceMD5(sParamsOrigin);
                config.Add("sign", sign);
                config.Add("hospitalId", PatientInfo.hospitalId);
                string sFlag = ConfigSetting.GetValue("\\Config\\Data\\Config.xml", "HuNanYiBaoFlag");
                // The flag parameter is sent only when the config value is non-empty.
                if (!string.IsNullOrEmpty(sFlag))
                {
                    config.Add("flag", sFlag);
                }
                // The service fills result through the ref argument; the checks below map each
                // failure stage to its own message.
                FTHuNanMIHttpWebService.Instance.Call<Result<InquiryStatus>>("GetInquiryStatus", transrecords, ref result, config);
                if (null == result)
                {
                    errorMsg = "验证订单详情失败:数据为空";
                    return false;
                }
                if (0 != result.code)
                {
                    errorMsg = string.IsNullOrEmpty(result.msg) ? "验证订单详情失败，请重试" : string.Format("验证订单详情失败：{0}", result.msg);
                    return false;
                }
                if (null == result.data)
                {
                    errorMsg = "验证订单详情失败：数据data为空";
                    return false;
                }
                // Only an inquiryStatus of 1 passes; any other value fails with the server's
                // reason, or a generic retry text when the reason is empty.
                if (1 != result.data.inquiryStatus)
                {
                    errorMsg = string.IsNullOrEmpty(result.data.reason) ? "验证订单详情失败，请重试" : result.data.reason;
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception, including one from a missing PatientInfo, is logged and reported
                // as a network error.
                PelveNo.Instance.WriteLog("GetInquiryStatus 接口调用失败", e, PelveNoTypeEnum.Error);
                errorMsg = "网络异常，请重试";
                return false;
            }
        }

        private bool IsEnableConsult(ref string errorMsg)
        {
            bool isCanConsult = false;
            // Up to three attempts, with a one-second sleep after each failed one, the last
            // included, so a full failure waits about three seconds plus call time.
            for (int i = 0; i < 3; i++)
            {
                isCanConsult = GetInquiryStatus(ref errorMsg);
                if (isCanConsult)
                {
                    break;
                }
                System.Threading.Thread.Sleep(1000);
            }
            return isCanConsult;
        }
    }
}
