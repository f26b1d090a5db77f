namespace LORVETRO.UI.StepNode
{
    /// <summary>
    /// 咨询类型（getDoctorAndPharmList 返回的 consultType；3 西药、4 精神、5 中药 由服务端定义）
    /// </summary>
    public enum ConsultTypeEnum
    {
        /// <summary>
        /// 智能审方
        /// </summary>
        智能审方 = 6,
    }
}
