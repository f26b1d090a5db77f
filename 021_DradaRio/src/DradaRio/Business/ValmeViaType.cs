namespace DradaRio.Business
{
    /// <summary>
    /// 会诊业务类型
    /// </summary>
    public enum ValmeViaType
    {
        /// <summary>
        /// 默认值
        /// </summary>
        None = 0,

        /// <summary>
        /// 会诊医生
        /// </summary>
        Doctor = 1,

        /// <summary>
        /// 会诊药师
        /// </summary>
        Phar = 2,

        IState = 3,
        Fast = 4,
        AuditConsult = 5,
        /// <summary>
        /// SDK会诊（与 IState 同值）
        /// </summary>
        FT_SDK = IState,
        FT_BUSINESS_LOGIN = 7,
    }
}
