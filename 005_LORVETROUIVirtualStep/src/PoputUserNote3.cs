/*
 * Shows the user-agreement dialog, configured from two flow flags. It advances when the dialog
 * returns true and goes back on false or null.
 */
using SyreTia.Log;
using DradaRio.User;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using System;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    public class PoputUserNote3 : StepNodeBase
    {
        UserNotes3 un3;
        public bool IsShowQrcode
        {
            get
            {
                // Defaults to true, so the QR code shows when the flag is unset or not a bool.
                bool ret = true;
                try
                {
                    var objIsHaveQrcode = GetFlowResource("IsShowQrcode");
                    if (objIsHaveQrcode != null)
                        ret = (bool)objIsHaveQrcode;
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }

        public bool IsRealNameRegister
        {
            get
            {
                // Defaults to false when the flag is unset or not a bool.
                bool ret = false;
                try
                {
                    var objIsHaveQrcode = GetFlowResource("IsRealNameRegister");
                    if (objIsHaveQrcode != null)
                        ret = (bool)objIsHaveQrcode;
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }
        public override void InitResource()
        {
            base.InitResource();
            // Resets the shared scanned flag before the dialog opens.
            UserInfoDmn.Instance.IsScaned = false;

            un3 = new UserNotes3();
            un3.isShowQrcode = IsShowQrcode;
            un3.isRealNameRegister = IsRealNameRegister;

            // ShowDialog blocks until the dialog closes, so navigation happens only after the user
            // answers.
            var dr = un3.ShowDialog();
            if (dr == true)
            {
                OnNextRequest();
            }
            else
            {
                OnBackRequest();
            }
        }
        public override void ClearResource()
        {
            base.ClearResource();
            // Closes the dialog if the step is left while it is still open.
            un3?.Close();
        }
    }
}
