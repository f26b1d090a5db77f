using DradaRio.Flow;

namespace VTM.Flow.StepInterface
{
    /// <summary>
    /// 流程步骤接口，流程组装时每个步骤类都转换为该接口，流程驱动通过它驱动步骤
    /// </summary>
    public interface IStepNodeBase
    {
        /// <summary>
        /// 当前驱动该步骤的流程，离开步骤时置空
        /// </summary>
        IStepNodeDriver Driver { get; set; }

        /// <summary>
        /// 进入该步骤时的跳转模式
        /// </summary>
        FlowRedrectMode RedrectMode { get; set; }

        /// <summary>
        /// 步骤设置的分支条件，下一步/上一步按它查找SwitchNextNumber/SwitchBackNumber
        /// </summary>
        string ConditionNextSkip { get; set; }

        /// <summary>
        /// 是否启动了步骤自身的超时处理
        /// </summary>
        bool IsTimeOverStart { get; set; }

        /// <summary>
        /// 进入步骤时初始化
        /// </summary>
        void InitResource();

        /// <summary>
        /// 离开步骤时释放
        /// </summary>
        void ClearResource();

        /// <summary>
        /// 是否跳过该步骤
        /// </summary>
        bool NeedSkip();

        /// <summary>
        /// 步骤超时
        /// </summary>
        void TimeOverEvent();

        /// <summary>
        /// 步骤倒计时通知，iTime为剩余秒数
        /// </summary>
        void TimeNotifyEvent(int iTime);
    }
}
