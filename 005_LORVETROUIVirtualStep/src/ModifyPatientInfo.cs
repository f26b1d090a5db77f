/*
 * Shows a modal window to complete patient information, passing it any identity error stored in
 * the flow, and always goes back once the window closes.
 */
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.MedicarePrescription;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 完善患者信息界面（身份证为空，修改身份证后返回）
    /// </summary>
    public class ModifyPatientInfo : StepNodeBase
    {
        private MIModifyPatientInfoWindow modifyWindow;

        public string IdentityError
        {
            get
            {
                try
                {
                    // Returns null when the key is unset; lookup exceptions also yield null.
                    return GetFlowResource("identiryError")?.ToString();
                }
                catch { }
                return null;
            }
        }
        public override void InitResource()
        {
            base.InitResource();
            modifyWindow = new MIModifyPatientInfoWindow();
            modifyWindow.IdentityError = IdentityError;
            modifyWindow.ShowDialog();
            OnBackRequest();
        }

        public override void ClearResource()
        {
            base.ClearResource();
            modifyWindow?.Close();
            // Clearing the key stops the same error from being passed to the window the next time
            // the step opens.
            SetFlowResource("identiryError", null);
        }

    }
}
