namespace LORVETRO.UI.View.Views.Home.Control
{
    /// <summary>
    /// 二维码图片状态
    /// </summary>
    public enum QrcodeStatus
    {
        /// <summary>
        /// 无
        /// </summary>
        None = -1,
        /// <summary>
        /// 具体地址成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 无网络连接
        /// </summary>
        ConnectFail = 1,
        /// <summary>
        /// 获取二维码具体地址失败
        /// </summary>
        GetUrlFail = 2,
        /// <summary>
        /// 获取二维码具体地址中
        /// </summary>
        GettingUrl = 3
    }
}
