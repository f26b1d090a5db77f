/*
 * Shows the drug selection window as a modal dialog. A dialog result of true moves the flow to the
 * next step, and false or null moves it back. Whether the window may skip warnings comes from the
 * flow resource "IsCanSkip".
 */
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Home.Control;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 选择药品
    /// </summary>
    public class SeacchDrugs : StepNodeBase
    {
        #region variable

        /// <summary>
        /// 选择药品窗口
        /// </summary>
        private ChooseDrugWindow chooseDrugWindow;

        #endregion

        #region 流程中决定分支流程的固定流程配置参数

        /// <summary>
        /// 搜索药品完成 能否跳过警告
        /// </summary>
        public bool IsCanSkip
        {
            get
            {
                bool canSkip = false;
                try
                {
                    object isAutoVideo = GetFlowResource("IsCanSkip");
                    if (isAutoVideo != null)
                    {
                        // A stored value that is not a boxed bool throws inside the try, so the
                        // result stays false.
                        canSkip = (bool)isAutoVideo;
                    }
                }
                catch (Exception)
                {
                }
                return canSkip;
            }
        }

        #endregion

        #region 虚拟节点实现

        /// <summary>
        /// 流程引用时调用
        /// </summary>
        public override void InitResource()
        {
            base.InitResource();
            chooseDrugWindow = new ChooseDrugWindow();
            chooseDrugWindow.isCanSkip = this.IsCanSkip;
            // ShowDialog blocks InitResource until the window closes, so the next or back request
            // is issued only afterwards.
            var dialogResult = chooseDrugWindow.ShowDialog();
            if (dialogResult == true)
            {
                OnNextRequest();
            }
            else
            {
                OnBackRequest();
            }
        }

        /// <summary>
        /// 结束后清理引用
        /// </summary>
        public override void ClearResource()
        {
            base.ClearResource();
            // The dialog has normally already closed by now. Close on a null field is skipped by
            // the null check.
            chooseDrugWindow?.Close();
        }
        #endregion
    }
}
