namespace LORVETRO.UI.StepNode
{
    /// <summary>
    /// 扫码回调数据类型（微信回调数据的 type；0 为扫码注册，大于 0 为回传的业务数据）
    /// </summary>
    public enum RouteDataType
    {
        /// <summary>
        /// 微信回传通知
        /// </summary>
        微信回传通知 = 1,
    }
}
