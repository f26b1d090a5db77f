namespace LORVETRO.UI.StepNode
{
    /// <summary>
    /// 业务关键字：与 ConsultBusinessDmn.BusinessKey（EntryType）按整数比较，或作为取医保医生的类型传给服务端
    /// </summary>
    public enum BusinessKey
    {
        /// <summary>
        /// 医保（getInsuranceDoctors 的 type，其他调用处都传 1）
        /// </summary>
        医保 = 1,

        /// <summary>
        /// 自动视频（EntryType.AutoVideoConsult，免费自动匹配视频咨询）
        /// </summary>
        自动视频 = (int)JalriNix.EntryType.AutoVideoConsult,
    }
}
