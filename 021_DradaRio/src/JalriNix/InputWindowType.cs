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

        // Members the other parts use; numbers not given by the code, so they are new and distinct
        UserValidateWindow = 2,
        IdentityValidate = 3,
        MobilePhone = 4,
        PhoneAkey = 5,
        Phone = 6,
        PhoneInput = 7,
        FenreLioCheck = 8,
    }
}
