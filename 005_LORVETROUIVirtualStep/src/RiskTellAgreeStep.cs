/*
 * Shows the risk notice as a modal dialog, advancing on confirm and otherwise going back. Any
 * earlier instance that is still loaded is closed first.
 */
using DradaRio.Store;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views;
using LORVETRO.UI.View.Views.Home;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 风险告知事项
    /// </summary>
    public class RiskTellAgreeStep : StepNodeBase
    {
        private PrevConsultPopupWnd prevConsultw;
        public override void InitResource()
        {
            base.InitResource();
            CloseWindow(prevConsultw);
            prevConsultw = new PrevConsultPopupWnd();
            if (prevConsultw.ShowDialog() == true)
            {
                OnNextRequest();
            }
            else
                OnBackRequest();
        }

        public override void ClearResource()
        {
            base.ClearResource();
            CloseWindow(prevConsultw);
        }

        /// <summary>
        /// Closes only loaded windows, so a window that is unshown or already closed is left alone.
        /// </summary>
        private void CloseWindow(Window win)
        {
            if (win != null && win.IsLoaded)
            {
                win.Close();
            }
        }



    }
}
