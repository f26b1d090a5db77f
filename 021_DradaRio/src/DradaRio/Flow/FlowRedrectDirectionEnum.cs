namespace DradaRio.Flow
{
    /// <summary>
    /// 流程跳转的流程方向枚举
    /// </summary>
    public enum FlowRedrectDirectionEnum
    {
        /// <summary>
        /// 跳转到之前的一个流程，跳转方向向前
        /// </summary>
        RedrectPrevious = 1,

        /// <summary>
        /// 跳转到之后的一个流程，跳转方向忘后
        /// </summary>
        RedrectNext = 2,

        /// <summary>
        /// 跳转到退出流程，跳转方式：退出
        /// </summary>
        RedrectExit = 3,

        /// <summary>
        /// 跳转到首界面（老流程），跳转方式：退出
        /// </summary>
        RedrectHome = 4,

        PRE = RedrectPrevious,
        ForeWard = RedrectNext,
    }
}
