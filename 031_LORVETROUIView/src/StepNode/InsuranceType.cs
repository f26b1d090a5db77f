namespace LORVETRO.UI.StepNode
{
    /// <summary>
    /// 保险类型（ConsultBusinessDmn.mInsuranceType）
    /// </summary>
    public enum InsuranceType
    {
        /// <summary>
        /// 医保诊疗
        /// </summary>
        Medical = 1,
    }
}
