namespace LORVETRO.UI.StepNode
{
    /// <summary>
    /// 扫码回调数据类型（微信回调数据的 type）
    /// </summary>
    public enum QrcodeDataTypeEnum
    {
        /// <summary>
        /// 快速处方扫码注册回调（快速处方首页按 type == 0 接收同一回调）
        /// </summary>
        方迪快速处方注册回调 = 0,
    }
}
