namespace LORVETRO.UI.View.ViewMode.DrugstoreCenter
{
    /// <summary>
    /// ERP支付状态枚举类型
    /// </summary>
    public enum ERPPayStatusEnum
    {
        /// <summary>
        /// 支付成功
        /// </summary>
        success = 0,

        /// <summary>
        /// 支付超时
        /// </summary>
        timeout = 1,

        /// <summary>
        /// 支付超时
        /// </summary>
        PayTimeOut = 2,

        /// <summary>
        /// 支付失败
        /// </summary>
        failure = 3,

        /// <summary>
        /// 其它
        /// </summary>
        other = 4
    }
}
