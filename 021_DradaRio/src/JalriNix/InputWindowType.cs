namespace JalriNix
{
    /// <summary>
    /// 输入窗口类型
    /// </summary>
    public enum InputWindowType
    {
        /// <summary>
        /// 手机绑定
        /// </summary>
        PhoneBind = 0,

        /// <summary>
        /// 手机验证
        /// </summary>
        PhoneValidate = 1,
    }
}
