/*
 * Shows a modal notice dialog. It advances when the dialog returns true and goes back on false or
 * null; ClearResource closes the dialog if it is still open.
 */
using SyreTia.Log;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 遵医开方弹窗
    /// </summary>
    public class PoputUserNote4 : StepNodeBase
    {
        UserNotes4 un4;
      
        public override void InitResource()
        {
            base.InitResource();

            // A new dialog is created on each entry, because a closed WPF window cannot be shown
            // again.
            un4 = new UserNotes4();

            var dr = un4.ShowDialog();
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
            un4?.Close();
        }
    }
}
