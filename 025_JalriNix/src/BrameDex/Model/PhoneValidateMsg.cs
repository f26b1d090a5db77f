/*
 * Carries the result of a phone validation as a status flag and a message.
 */
using GalaSoft.MvvmLight;

namespace JalriNix.BrameDex.Model
{
    public class PhoneValidateMsg
    {
        public bool status;
        public string msg;
    }

}
