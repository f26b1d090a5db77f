namespace BriviNex
{
    /// <summary>
    /// 咨询进度条中一个步骤的状态（ConsultProgressItem.StepState：0表示未开始咨询；1到98表示执行中的各个状态；99表示该步骤已完成）
    /// </summary>
    public enum ConsultProgressState
    {
        /// <summary>
        /// 未开始
        /// </summary>
        NotDo = 0,

        /// <summary>
        /// 执行中
        /// </summary>
        Doing = 1,
    }
}
