/*
 * Lists the consult steps from ConsultBussinessControl in progressItems, sorted by StepIndex. Call
 * InitDataSource only after layout, because it passes ActualWidth, which stays 0 until the control
 * has been measured.
 */
using BriviNex.VisualCall;
using System.Linq;
using System.Windows.Controls;

namespace LORVETRO.UCtrl.Progress
{
    /// <summary>
    /// 咨询进度条：显示 ConsultBussinessControl 中的各个步骤及其状态，步骤之间以连接线相连
    /// </summary>
    public partial class ConsultProgress : UserControl
    {
        public ConsultProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 按步骤下标载入当前咨询流程的步骤，并按控件宽度计算步骤间连接线的长度
        /// </summary>
        public void InitDataSource()
        {
            progressItems.ItemsSource = ConsultBussinessControl.Instance.ProgressItemList.OrderBy(item => item.StepIndex).ToList();
            ConsultBussinessControl.Instance.SetWidth(ActualWidth);
        }
    }
}
