/*
 * Implements IOutConsultInterface over the consult_client_sdk.dll exports declared in ConsultSdk,
 * as a lazily created singleton. Joining and leaving a channel map to creating and closing the UDP
 * stream connection. Starting and ending talk map to starting and stopping the video intercom with
 * fixed media settings. Each supported method logs, catches exceptions and returns -1 instead of
 * throwing. The audio-talk and recording members throw NotSupportedException. IsInitSuccess
 * reflects only whether FTInit ran without an exception, not the native return code.
 */
using System;
using SyreTia.Log;

namespace LORVETRO.Device.VideoSdk
{
    internal enum SMSCallbackEvent
    {
        /// SMS disconnected
        SE_DISCONNECTED = 0,
        /// SMS message
        SE_SMS = 1,
    }

    public class ZenlaviaConsultSdk : IOutConsultInterface
    {

        #region 单例实现
        private static object SyncRoot = new object();
        private static ZenlaviaConsultSdk instance = null;

        /// <summary>
        /// Same lazy pattern as AgoraSdk.Instance. Here, though, the constructor is public, so
        /// Instance is not the only way to get an object.
        /// </summary>
        public static ZenlaviaConsultSdk Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                        System.Threading.Interlocked.CompareExchange(ref instance, new ZenlaviaConsultSdk(), null);
                }

                return instance;
            }
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }

        /// <summary>
        /// A static ConsultSdk.ClientEventCallback reference; any delegate stored here stays
        /// reachable for the garbage collector while native code may call it.
        /// </summary>
        public static ConsultSdk.ClientEventCallback callback;

        public ZenlaviaConsultSdk()
        {
        }
        #endregion


        #region IOutConsultInterface 成员

        public bool IsInitSuccess { get; set; }
        
        /// <summary>
        /// ConsultSdkInit's return code is only logged. IsInitSuccess turns false only when the
        /// call throws, for example if the DLL cannot be loaded.
        /// </summary>
        public void FTInit()
        {
            try
            {
                PelveNo.Instance.WriteLog("ZenlaviaConsultSdk FTInit", PelveNoTypeEnum.CallProcess);
                int iRet = ConsultSdk.ConsultSdkInit();
                PelveNo.Instance.WriteLog(string.Format("ZenlaviaConsultSdk FTInit result={0}", iRet), PelveNoTypeEnum.CallProcess);
                IsInitSuccess = true;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ZenlaviaConsultSdk FTInit ", ex, PelveNoTypeEnum.CallProcess);
                IsInitSuccess = false;
                return;
            }
        }

        /// <summary>
        /// The channel name and user arguments are not passed on; the UDP connection is created
        /// without them. Unlike AgoraSdk, this method neither waits for a notice nor touches the
        /// ConsultBusinessDmn join flags.
        /// </summary>
        public int FTJoinChannel(string channelname, string strUserId, string strUserName = "")
        {
            try
            {
                PelveNo.Instance.WriteLog("ZenlaviaConsultSdk FTJoinChannel", PelveNoTypeEnum.CallProcess);
                int iRet = ConsultSdk.CustomCreateUdpConnection();
                PelveNo.Instance.WriteLog(string.Format("ZenlaviaConsultSdk FTJoinChannel result={0}", iRet), PelveNoTypeEnum.CallProcess);
                return iRet;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ZenlaviaConsultSdk FTJoinChannel ", ex, PelveNoTypeEnum.CallProcess);
                return -1;
            }
        }

        public int FTLeaveChannel()
        {
            try
            {
                PelveNo.Instance.WriteLog("ZenlaviaConsultSdk FTLeaveChannel", PelveNoTypeEnum.CallProcess);
                int iRet = ConsultSdk.CustomCloseUdpConnection();
                PelveNo.Instance.WriteLog(string.Format("ZenlaviaConsultSdk FTLeaveChannel result={0}", iRet), PelveNoTypeEnum.CallProcess);
                return iRet;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ZenlaviaConsultSdk FTLeaveChannel", ex, PelveNoTypeEnum.CallProcess);
                return -1;
            }
        }


        public int FTStartTalk(IntPtr localview, IntPtr remoteview)
        {
            try
            {
                PelveNo.Instance.WriteLog("ZenlaviaConsultSdk FTStartTalk", PelveNoTypeEnum.CallProcess);
                // Both handles must be non-zero. If either is zero, -2 is returned without a
                // native call, which keeps this case apart from the -1 used for exceptions.
                if (localview != IntPtr.Zero && remoteview != IntPtr.Zero)
                {
                    // Fixed settings: 640x480 at 15 fps with a video bitrate of 128*1024 = 131072,
                    // and mono 16000 Hz audio at 32*1024 = 32768.
                    int iRet = ConsultSdk.CustomStartVideoIntercom(localview, remoteview, //窗口句柄
                        640, 480, 15, 128 * 1024, //通道分辨率
                        0, 0, //映射为预览窗口分辨率-为0时会按通道预览分辨率
                        16000, 1, 32 * 1024, //音频采样率，单通道，32kbps
                        -1, //摄像头序号，默认-1
                        true, true);//编码、解码拉伸

                    PelveNo.Instance.WriteLog(string.Format("ZenlaviaConsultSdk FTStartTalk result={0}", iRet), PelveNoTypeEnum.CallProcess);
                    return iRet;
                }
                else
                {
                    PelveNo.Instance.WriteLog(string.Format("ZenlaviaConsultSdk FTStartTalk 窗口句柄 local={0} remote={1}", localview, remoteview), PelveNoTypeEnum.CallProcess);
                    return -2;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ZenlaviaConsultSdk FTStartTalk", ex, PelveNoTypeEnum.CallProcess);
                return -1;
            }
        }


        /// <summary>
        /// Thrown outside any try block, so callers that choose this back end through the interface
        /// get the exception directly.
        /// </summary>
        public int FTStartAudioTalk()
        {
            throw new NotSupportedException();
        }

        public int FTEndAudioTalk()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Stops the intercom started by FTStartTalk and returns -1 if the call throws.
        /// </summary>
        public int FTEndTalk()
        {
            try
            {
                PelveNo.Instance.WriteLog("VideoConsultImp FTEndTalk", PelveNoTypeEnum.CallProcess);
                int iRet = ConsultSdk.CustomStopVideoIntercom();
                PelveNo.Instance.WriteLog(string.Format("ZenlaviaConsultSdk FTEndTalk result={0}", iRet), PelveNoTypeEnum.CallProcess);
                return iRet;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ZenlaviaConsultSdk FTEndTalk", ex, PelveNoTypeEnum.CallProcess);
                return -1;
            }
        }

        /// <summary>
        /// Recording is available only through AgoraSdk; this throws straight to the caller.
        /// </summary>
        public int FTStartAudioRecord(string filepath)
        {
            throw new NotSupportedException();
        }

        public int FTStopAudioRecord()
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Unlike AgoraSdk.FTUnInit, this does not reset IsInitSuccess, so the flag keeps the value
        /// FTInit left in it.
        /// </summary>
        public void FTUnInit()
        {
            try
            {
                PelveNo.Instance.WriteLog("VideoConsultImp FTUnInit", PelveNoTypeEnum.CallProcess);
                int iRet = ConsultSdk.ConsultSdkUnit();
                PelveNo.Instance.WriteLog(string.Format("ZenlaviaConsultSdk FTUnInit result={0}", iRet), PelveNoTypeEnum.CallProcess);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ZenlaviaConsultSdk FTUnInit ", ex, PelveNoTypeEnum.CallProcess);
            }
        }

        #endregion
    }
}
