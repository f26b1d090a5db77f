/*
 * Drives the phone check window through Messenger tokens rather than bindings. Validate normalises
 * the number and resolves it to a user id, registering a new user when needed. It then either
 * reports an error, or stores userId and userPhone and asks the window to close. GetUserId is also
 * used by the reservation view model.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using JalriNix.BrameDex.Common;

namespace JalriNix.BrameDex.ViewModel
{
    /// <summary>
    /// 藏医业务的手机号验证（BrameDexPhoneValidateWindow）：号码合法后查出（或注册）用户，
    /// 得到 userId/userPhone 后发 "closeWindow" 关闭窗口；号码不合法发 "showPhoneErr"，查询失败发 "showValidateErr"。
    /// </summary>
    public class BrameDexPhoneValidateVM : ViewModelBase
    {
        public string userId;
        public string userPhone;

        private RelayCommand<string> submitCommand;
        /// <summary>
        /// 确定：参数是输入框里的号码（可带空格）
        /// </summary>
        public RelayCommand<string> SubmitCommand
        {
            get
            {
                // The command is created once, on first read, and reused afterwards.
                return submitCommand
                    ?? (submitCommand = new RelayCommand<string>(Validate));
            }
        }

        public void Validate(string phone)
        {
            // Spaces are removed before the checks, so a number typed in groups still passes; null
            // becomes empty and fails the length test.
            phone = (phone ?? "").Replace(" ", "");
            if (phone.Length != 11 || !SyreTia.Utility.RegexDeal.CheckPhoneNo(phone))
            {
                Messenger.Default.Send("手机号码不合法", "showPhoneErr");
                return;
            }
            string id = GetUserId(phone);
            if (id == null)
            {
                Messenger.Default.Send("获取数据失败", "showValidateErr");
                return;
            }
            // Both fields are set before closeWindow is sent, so the window's owner can read them
            // after the window closes.
            userPhone = phone;
            userId = id;
            Messenger.Default.Send(true, "closeWindow");
        }

        /// <summary>
        /// 号码对应的用户 Id：已有用户直接取，未注册（CheckPhone1 返回 -3）的先注册；失败为 null
        /// </summary>
        public static string GetUserId(string phone)
        {
            CheckPhoneData userData = null;
            int ret = BrameDexWebService.GetInstance().CheckPhone1(phone, ref userData);
            if (ret == 0)
                return userData.UserId.ToString();
            // Only -3 means the phone is not registered; any other error returns null without
            // registering.
            if (ret != -3)
                return null;
            // Registers with the phone as both login account and mobile, with IsNeedSms set to
            // "0".
            Register register = new Register() { LogonAcct = phone, Mobile = phone, IsNeedSms = "0" };
            RegisterResponse response = new RegisterResponse();
            if (BrameDexWebService.GetInstance().Register(register, ref response) != 0)
                return null;
            return response.user.UserId.ToString();
        }
    }
}
