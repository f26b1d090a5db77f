/*
 * Marks the flow as a real-name registration with the QR code hidden, sets the conditional skip
 * target and advances at once.
 */
using SyreTia.Log;
using DradaRio.Doctor;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    public class PoputRealNameUserNote : StepNodeBase
    {
        public override void InitResource()
        {
            ConditionNextSkip = "用户协议3";

            SetFlowResource("IsShowQrcode", false);
            SetFlowResource("IsRealNameRegister", true);
            OnNextRequest();

        }
    }
}
