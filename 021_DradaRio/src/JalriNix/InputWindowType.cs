/*
 * Defines two input window kinds, phone binding as 0 and phone validation as 1; every other member
 * is an alias of one of them.
 */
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

        Phone = PhoneBind,
        PhoneInput = PhoneBind,
        FenreLioCheck = PhoneValidate,
        UserValidateWindow = PhoneValidate,
        IdentityValidate = PhoneValidate,
        MobilePhone = PhoneValidate,
        PhoneAkey = PhoneValidate,
    }
}
