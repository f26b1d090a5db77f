/*
 * Shows a modal prescription-submit confirmation, advancing on confirm and returning on any other
 * result.
 */
using DradaRio.Business;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Common;
using LORVETRO.UI.View.Views.DTP;
using JalriNix;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// DTP开完处方后，开始弹窗
    /// </summary>
    class DtpConsultEnd: StepNodeBase
    {
        private  ConfirmSubmitPrescription confrimWindow;
        /// <summary>
        /// Set by ClearResource when it closes the open dialog, so the ShowDialog result that
        /// follows does not also move the flow.
        /// </summary>
        bool isTimeOout =false;
        public override void InitResource()
        {
            base.InitResource();
            if (confrimWindow != null && confrimWindow.IsLoaded)
            {
                confrimWindow.Close();
            }
            confrimWindow = new ConfirmSubmitPrescription();
            // Reset before each show so that a teardown from an earlier round does not suppress
            // this round.
            isTimeOout = false;
            if (confrimWindow.ShowDialog()==true)
            {
               
                if (!isTimeOout)
                {
                    OnNextRequest();
                }
            }
            else if (!isTimeOout)
            {
                OnReturnRequest();// 点击不同的BUTTON 处理的方法不一样。                
            }
        }

        public override void ClearResource()
        {
            base.ClearResource();
            if (confrimWindow != null && confrimWindow.IsLoaded)
            {
                isTimeOout = true;
                confrimWindow.Close();
            }
        }


    }
}
