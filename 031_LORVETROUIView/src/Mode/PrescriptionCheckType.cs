namespace LORVETRO.UI.View.Mode
{
    /// <summary>
    /// 处方检测类型
    /// </summary>
    public enum PrescriptionCheckType
    {
        /// <summary>
        /// 普通处方检测
        /// </summary>
        Common = 0,
        /// <summary>
        /// 江苏医保处方
        /// </summary>
        JiangSuYiBao = 1,

        CheckPresModel = 2,
    }
}
