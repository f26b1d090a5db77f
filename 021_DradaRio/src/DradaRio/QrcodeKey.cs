namespace DradaRio
{
    /// <summary>
    /// 二维码枚举
    /// </summary>
    public enum QrcodeKey
    {
        /// <summary>
        /// 基础默认值
        /// </summary>
        None = 0,

        /// <summary>
        /// 快速取药
        /// </summary>
        QuickPrescription = 1,

        /// <summary>
        /// 扫码前跳转新渠道
        /// </summary>
        BeforeScan = 2,

        /// <summary>
        /// 扫码后
        /// </summary>
        AfterScan = 3,

        /// <summary>
        /// 实名认证
        /// </summary>
        RealName = 4,

        /// <summary>
        /// 快速问诊
        /// </summary>
        QuickConsult = 5,

        /// <summary>
        /// 自助机扫二维码
        /// </summary>
        TakeAwayPrescription = 6,

        /// <summary>
        /// 山东医保
        /// </summary>
        ShanDongMedicalInsurance = 7,

        /// <summary>
        /// 贵州医保
        /// </summary>
        GuiZhouMedicalInsurance = 8,

        /// <summary>
        /// 江苏医保
        /// </summary>
        JinagSuMI = 9,
        /// <summary>
        /// 银海医保
        /// </summary>
        WelriRenMI = 10,

        /// <summary>
        /// 成都市医保
        /// </summary>
        ChengDuMI = 11,

        Default = 12,
        Unkown = 13,
        Pickup = TakeAwayPrescription,
        PayForPrescription = QuickConsult,
        WeChatBModelQrcode = QuickPrescription,
        YiBaoRegisterAndPayQrcode = JinagSuMI,
    }
}
