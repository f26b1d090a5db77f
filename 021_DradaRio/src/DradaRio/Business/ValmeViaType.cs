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
        /// <summary>
        /// 药师审方（与 Phar 同值）
        /// </summary>
        AuditConsult = Phar,
        /// <summary>
        /// SDK会诊（与 IState 同值）
        /// </summary>
        FT_SDK = IState,
        /// <summary>
        /// 问诊结束后转入审方（与 Phar 同值）
        /// </summary>
        FT_BUSINESS_LOGIN = Phar,
    }
}
