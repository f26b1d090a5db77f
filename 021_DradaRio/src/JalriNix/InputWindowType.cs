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

        // Members the other parts use. InputWindow handles only Phone (bind the prescription to the phone, answers through
        // CloseCallback) and FenreLioCheck (store member check, answers DialogResult true); PhoneInput is the binding
        // dialog, and every "kUserValidate == 1" caller (UserValidateWindow, IdentityValidate, MobilePhone, PhoneAkey)
        // waits for DialogResult true, so they are the two kinds above under the names the callers use
        Phone = PhoneBind,
        PhoneInput = PhoneBind,
        FenreLioCheck = PhoneValidate,
        UserValidateWindow = PhoneValidate,
        IdentityValidate = PhoneValidate,
        MobilePhone = PhoneValidate,
        PhoneAkey = PhoneValidate,
    }
}
