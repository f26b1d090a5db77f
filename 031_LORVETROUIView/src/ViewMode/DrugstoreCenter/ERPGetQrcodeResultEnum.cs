namespace LORVETRO.UI.View.ViewMode.DrugstoreCenter
{
    /// <summary>
    /// ERP获取支付二维码结果枚举类型
    /// </summary>
    public enum ERPGetQrcodeResultEnum
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,

        /// <summary>
        /// 不同门店
        /// </summary>
        DifferentStore = 1,

        /// <summary>
        /// 其他
        /// </summary>
        other = 2
    }
}
