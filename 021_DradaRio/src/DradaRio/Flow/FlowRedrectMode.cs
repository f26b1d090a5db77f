namespace DradaRio.Flow
{
    /// <summary>
    /// FlowMng管理的流程跳转模式的枚举定义。
    /// </summary>
    public enum FlowRedrectMode
    {
        /// <summary>
        /// 默认值
        /// </summary>
        None = 0,

        /// <summary>
        /// 退出流程
        /// </summary>
        FlowExit = 1,

        /// <summary>
        /// 流程结束（尽量避开使用该值，需知道流程的结束才能驱动程序的正常处理）。
        /// </summary>
        FlowOver = 2,

        /// <summary>
        /// 正常跳转（用于当前一部操作之后）
        /// </summary>
        FlowRedrect = 3,

        /// <summary>
        /// 超时退出
        /// </summary>
        TimeOut = 4,

        /// <summary>
        /// 外部强制退出（包含其客户流程被强制退出）
        /// </summary>
        ExternalExit = 5,

        SkipAllStepReCreateProcess = 6,
        ExceptionReCreateProcess = 7,
        ReFinishReCreateProcess = 8,
        NoReDrect = 9,
        GotoReciprocalPageAsRoutine = 10,
        GotoReciprocalPageFromAbnormalTranser = 11,
        ExcuteMainFlowNode = 12,
        AssembleFlowMode = 13,
        Default = 14,
        不执行步骤 = 15,
    }
}
