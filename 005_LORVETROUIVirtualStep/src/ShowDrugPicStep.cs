/*
 * Reads PrescriptionCheckData from the flow resources and shows a non-modal DrugPicWindow owned by
 * the main window. Messenger notifications then decide the route. PrescriptionCheckingWindowHidden
 * sets "ReGetRecord" to true and moves next, and DrugPicWindowBackClose moves back. Missing data
 * sends the flow back at once.
 */
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 药品序号显示，复审用来重新赋值药品拆解信息
    /// </summary>
    public class ShowDrugPicStep : StepNodeBase
    {
        #region variable

        /// <summary>
        /// 医保选择药品页面
        /// </summary>
        private DrugPicWindow dpw;
        #endregion

        #region 流程中决定分支流程的固定流程配置参数
        /// <summary>
        /// 获得拆方信息校验数据来源
        /// </summary>
        public PrescriptionCheckData data
        {
            get
            {
                PrescriptionCheckData dataContext = null;
                try
                {
                    object data = GetFlowResource("PrescriptionCheckData");
                    if (data != null)
                    {
                        // as gives null when the stored object is of another type, which the
                        // caller treats the same as missing data.
                        dataContext = data as PrescriptionCheckData;
                    }
                }
                catch (Exception)
                {

                }
                return dataContext;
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

            // Unregistering before registering keeps a repeated InitResource from adding a second
            // handler for the same message.
            Messenger.Default.Unregister<object>(this, "PrescriptionCheckingWindowHidden", OnPrescriptionCheckingWindowHidden);
            Messenger.Default.Register<object>(this, "PrescriptionCheckingWindowHidden", OnPrescriptionCheckingWindowHidden);

            Messenger.Default.Unregister<object>(this, "DrugPicWindowBackClose", OnDrugPicWindowBackClose);
            Messenger.Default.Register<object>(this, "DrugPicWindowBackClose", OnDrugPicWindowBackClose);
            // The getter reads the flow resource again on each access, so the check and the two
            // uses below each fetch it separately.
            if (data == null)
            {
                OnBackRequest();
                return;
            }
            // A visible window from an earlier entry is reused and only given the new data through
            // InitContext.
            if (dpw == null || !dpw.IsVisible)
            {
                dpw = new DrugPicWindow(data);
            }
            dpw.InitContext(data);
            dpw.Owner = System.Windows.Application.Current.MainWindow;
            dpw.Show();
        }

        /// <summary>
        /// 结束后清理引用
        /// </summary>
        public override void ClearResource()
        {
            base.ClearResource();
            // Both handlers are removed so that later notifications cannot drive the flow once
            // this step has ended.
            Messenger.Default.Unregister<object>(this, "PrescriptionCheckingWindowHidden", OnPrescriptionCheckingWindowHidden);
            Messenger.Default.Unregister<object>(this, "DrugPicWindowBackClose", OnDrugPicWindowBackClose);
        }
        #endregion

        /// <summary>
        /// 药品序整理窗口关闭通知
        /// </summary>
        /// <param name="obj"></param>
        private void OnPrescriptionCheckingWindowHidden(object obj)
        {
            // Flags the next step to fetch the record again before advancing.
            SetFlowResource("ReGetRecord", true);
            OnNextRequest();
        }

        private void OnDrugPicWindowBackClose(object obj)
        {
            OnBackRequest();
        }
    }
}
