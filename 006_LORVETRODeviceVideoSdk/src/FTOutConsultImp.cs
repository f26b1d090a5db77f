/*
 * Defines the call contract that both video back ends implement. A static facade picks a back end
 * by type string, initializes and tears down both back ends together, and reports whether both are
 * ready.
 */
using SyreTia.Log;

namespace LORVETRO.Device.VideoSdk
{
    public interface IOutConsultInterface
    {
        void FTInit();

        int FTJoinChannel(string channelname, string strUserId, string strUserName = "");

        int FTLeaveChannel();

        int FTStartTalk(System.IntPtr localview, System.IntPtr remoteview);

        int FTStartAudioTalk();
        int FTEndAudioTalk();

        int FTEndTalk();

        int FTStartAudioRecord(string filepath);

        int FTStopAudioRecord();

        void FTUnInit();
    }

    public class FTOutConsultImp
    {
        /// <summary>
        /// An empty type gives ZenlaviaConsultSdk. "1" and "2" both give AgoraSdk. Any other
        /// non-empty value also gives ZenlaviaConsultSdk.
        /// </summary>
        public static IOutConsultInterface GetSdkObj(string type = "")
        {
            IOutConsultInterface obj = ZenlaviaConsultSdk.Instance;
            if (!string.IsNullOrEmpty(type)) //不为空时，特殊处理类型
            {
                if (type == "1")
                {
                    obj = AgoraSdk.Instance; //声网
                }
                else if (type == "2")
                {
                    obj = AgoraSdk.Instance; //声网
                }
            }

            return obj;
        }


        /// <summary>
        /// Each back end's FTInit catches its own exceptions, so a failure in the first does not
        /// stop the second from being initialized.
        /// </summary>
        public static void FTInit()
        {
            ZenlaviaConsultSdk.Instance.FTInit();
            AgoraSdk.Instance.FTInit();
        }

        public static void FTUnInit()
        {
            ZenlaviaConsultSdk.Instance.FTUnInit();
            AgoraSdk.Instance.FTUnInit();
        }


        /// <summary>
        /// True only when both singletons report IsInitSuccess.
        /// </summary>
        public static bool IsSDKAllAvaliable
        {
            get {
                bool val1 = (AgoraSdk.Instance.IsInitSuccess && ZenlaviaConsultSdk.Instance.IsInitSuccess);
                if (val1 == false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
    }
}
