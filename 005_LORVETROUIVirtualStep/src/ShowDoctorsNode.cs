/*
 * Shows the doctor list window as a modal dialog and advances the flow once it closes, however it
 * was closed. ClearResource does only the base cleanup.
 */
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.AllMedicalInsurance.HuNanMedicalInsurance;
using LORVETRO.UI.View.Views.Home;
using GalaSoft.MvvmLight.Messaging;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 医生列表
    /// </summary>
    public class ShowDoctorsNode : StepNodeBase
    {
        #region variable

        /// <summary>
        /// 选择医保制方页面
        /// </summary>
        private DoctorsWindow window;

        #endregion

        #region 虚拟节点实现

        /// <summary>
        /// 流程引用时调用
        /// </summary>
        public override void InitResource()
        {
            base.InitResource();
            window = new DoctorsWindow();
            // Blocks until the window closes. The next step is requested whatever the user did in
            // the window.
            window.ShowDialog();
            OnNextRequest();
        }

        /// <summary>
        /// 结束后清理引用
        /// </summary>
        public override void ClearResource()
        {
            base.ClearResource();
        }
        #endregion
    }
}
