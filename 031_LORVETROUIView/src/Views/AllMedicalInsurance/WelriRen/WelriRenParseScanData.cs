/*
 * Parses the scan result held in the ScanBackData flow resource and copies its mdtrtId and presId
 * onto ConsultBusinessDmn's yiBaoTerminalData, creating that object if none exists. A result
 * without an mdtrtId shows a prompt and sends the flow home; otherwise the flow moves on.
 */
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.Business;
using DradaRio.User;
using LORVETRO.UI.StepNode;
using System.Windows;
namespace LORVETRO.UI.View.Views.AllMedicalInsurance.WelriRen
{
    public class WelriRenParseScanData : StepNodeBase
    {
        public string ScanBackData
        {
            get { return GetFlowResource("ScanBackData")?.ToString(); }
        }

        public override void InitResource()
        {
            base.InitResource();

            WeChatCallBackData<WelriRenScanBackData> data = JsonDeal.JsonToObject<WeChatCallBackData<WelriRenScanBackData>>(ScanBackData);

            if (data == null || data.data == null || string.IsNullOrEmpty(data.data.mdtrtId))
            {
                PelveNo.Instance.WriteLog("WelriRenParseScanData 解析数据失败：ScanBackData=" + ScanBackData);
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText($"解析数据失败", true);
                OnGoHomeRequest();
                return;
            }


            var yiBaoTerminalData = ConsultBusinessDmn.Instance.yiBaoTerminalData;
            if (yiBaoTerminalData == null)
                yiBaoTerminalData = new YiBaoTerminalData();

            yiBaoTerminalData.mdtrtId = data.data.mdtrtId;
            long n2 = 0L;
            // A presId that isn't a whole number keeps the existing presId, or the new object's
            // default, and the step does not fail.
            if (long.TryParse(data.data.presId, out n2))
            {
                yiBaoTerminalData.presId = n2;
            }
            ConsultBusinessDmn.Instance.yiBaoTerminalData = yiBaoTerminalData;

            OnNextRequest();
        }
    }
}
