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

        // Members the other parts use; numbers not given by the code, so they are new and distinct
        IState = 3,
        Fast = 4,
        AuditConsult = 5,
        FT_SDK = IState, // the SDK consult: ConsultBussinessControl.InitProgress sets IState, ConsultPage reads FT_SDK
        FT_BUSINESS_LOGIN = 7,
    }
}
