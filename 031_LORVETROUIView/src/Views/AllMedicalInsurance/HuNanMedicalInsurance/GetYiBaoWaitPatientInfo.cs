/*
 * Flow step that fetches the waiting prescription detail for the patient stored in the flow and
 * passes its JSON to WeChatDataParseHelper.ParseWeChat. It reads the flow resource "PatientInfo"
 * and requests YiBaoShowWaitPresDetail by that patient's ConsultCode. It advances with
 * OnNextRequest only when every check passes; each failure shows a prompt in
 * PromptWindow4.Instance2 and goes back with OnBackRequest.
 */
using LORVETRO.Trade.YiBaoService.Entries;
using LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance;
using System;

namespace LORVETRO.UI.View.Views.AllMedicalInsurance.HuNanMedicalInsurance
{
    public class GetYiBaoWaitPatientInfo : LORVETRO.UI.StepNode.StepNodeBase
    {
        /// <summary>
        /// Reads the flow resource again on each access. A missing entry, a value of another type,
        /// or an exception while reading all give null.
        /// </summary>
        public WaitConsultPatientModel PatientInfo
        {
            get
            {
                WaitConsultPatientModel model = null;
                try
                {
                    object obj = GetFlowResource("PatientInfo");
                    if (obj != null)
                    {
                        model = obj as WaitConsultPatientModel;
                    }
                }
                catch (Exception) { }
                return model;
            }
        }

        public override void InitResource()
        {
            base.InitResource();
            try
            {
                if (PatientInfo == null)
                {
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("患者信息为空");
                    OnBackRequest();
                    return;
                }
                YiBaoShowWaitPresCommonParam para = new YiBaoShowWaitPresCommonParam();
                para.id = PatientInfo.ConsultCode;
                var itrade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
                var rsp = new LORVETRO.Trade.YiBaoService.Entries.Result<YiBaoWaitPresDetail>();
                var result = itrade.ExcTrade("YiBaoService", "YiBaoShowWaitPresDetail", para, ref rsp);
                // Checks run in this order: trade code (also logged), null response, service
                // resultCode (showing msg when present), then empty JSON. The first failure picks
                // the prompt.
                if (result != 0)
                {
                    SyreTia.Log.PelveNo.Instance.WriteLog(string.Format("YiBaoShowWaitPresDetail code={0}", result));
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("获取订单详情失败，请重试");
                    OnBackRequest();
                    return;
                }
                if (rsp == null)
                {
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("获取订单详情失败:数据为空");
                    OnBackRequest();
                    return;
                }
                if (rsp.resultCode != 0)
                {
                    if (!string.IsNullOrEmpty(rsp.msg))
                    {
                        LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("获取订单详情失败：" + rsp.msg);
                    }
                    else
                    {
                        LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("获取订单详情失败，请重试");
                    }
                    OnBackRequest();
                    return;
                }
                if (string.IsNullOrEmpty(rsp.result?.json))
                {
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("获取订单详情失败:json为空");
                    OnBackRequest();
                    return;
                }

                WeChatDataParseHelper.ParseWeChat(rsp.result.json);

                OnNextRequest();
            }
            catch (Exception)
            {
                // Any exception, including one thrown by ParseWeChat, is shown as a network error
                // and sends the flow back.
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("网络异常，请重试");
                OnBackRequest();
            }
        }
    }
}
