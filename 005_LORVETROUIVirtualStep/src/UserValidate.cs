/*
 * Asks the user to validate through a modal input window. The flow moves forward when the dialog
 * returns true and goes back otherwise.
 */
using SyreTia.Log;
using DradaRio.SysPara;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using JalriNix;

namespace LORVETRO.UI.VirtualStep
{
    public class UserValidate : StepNodeBase
    {
        InputWindow iw;
        public override void InitResource()
        {
            base.InitResource();            
            iw=new InputWindow(InputWindowType.UserValidateWindow);
            // ShowDialog blocks until the window closes, so the navigation choice is made
            // synchronously here.
            if(!iw.ShowDialog().Value)
            {
                this.OnBackRequest();
                return;
            }
           this.OnNextRequest();
        }

        public override void ClearResource()
        {
            base.ClearResource();
            if (iw != null)
                iw.Close();
        }

        /// <summary>
        /// The step is skipped unless system parameter KUserValidate equals 1.
        /// </summary>
        public override bool NeedSkip()
        { 
            return SystemParasContainer.Instance["KUserValidate"] != 1;
        }
    }
}
