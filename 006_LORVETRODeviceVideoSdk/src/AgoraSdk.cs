/*
 * Wraps the exports of AgoraSdk.dll and camera_tool.dll behind IOutConsultInterface and exposes
 * them through a lazily created singleton. FTInit reads an app id and a face camera name from XML
 * config. When the camera name is empty it asks camera_tool.dll for one, then initializes the
 * native side, registers OnAgoraSdkCallback and selects the device. FTJoinChannel blocks on the
 * static agChannelEvent until the join-success notice comes back through the callback. On a worker
 * task, the callback sets that event and then either leaves again or marks the channel joined on
 * ConsultBusinessDmn.Instance and sends a "StartTalk" message. The other FT methods pass straight
 * through to their native counterparts.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.Business;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;

namespace LORVETRO.Device.VideoSdk
{
    /// <summary>
    /// Shape of the native notification callback; OnAgoraSdkCallback casts code to AgoraNotice.
    /// </summary>
    public delegate void AgoraCall(int code, IntPtr data, int datalen);
    /// <summary>
    /// These values are the numeric codes the native callback delivers, so each must match the
    /// native numbering. A code not listed here matches no case, and only the log line at the top
    /// of the callback is written for it.
    /// </summary>
    public enum AgoraNotice
    {
        EID_JOINCHANNEL_SUCCESS = 1,
        EID_REJOINCHANNEL_SUCCESS = 2,
        EID_ERROR =3,		// occurs when there is an error.
        EID_LEAVE_CHANNEL	= 9,		//occurs when a user leaves the channel.	
	    EID_USER_OFFLINE	= 18,		//occurs when a User is Off-Line.
        EID_CONNECTION_LOST =25,	//occurs when SDK loses connection with server.
        /// <summary>
        /// Declared out of numeric order; the callback only logs this notice.
        /// </summary>
        EID_FIRST_REMOTE_VIDEO_DECODED = 15
    }

    public class AgoraSdk : IOutConsultInterface
    {

        /// <summary>
        /// Cdecl must match how the native exports are built. The string parameters use the default
        /// DllImport marshalling, which for this attribute is ANSI char*.
        /// </summary>
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void Init(string appId);
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int JoinChannel(string channelname);
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int LeaveChannel();
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int StartAudioTalk();
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EndAudioTalk();
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int StartTalk(IntPtr localview, IntPtr remoteview);
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EndTalk();
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void UnInit();
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetMessageCallback(AgoraCall callback);
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int StartAudioRecord(string filepath);
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int StopAudioRecord();

        /// <summary>
        /// Public, unlike the other imports. FTInit calls it with the camera name after Init and
        /// SetMessageCallback.
        /// </summary>
        [DllImport("AgoraSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetDevice(string devName);

        /// <summary>
        /// FTInit uses the returned name only as a fallback, when FaceCameraName in
        /// CameraConfig.xml is empty.
        /// </summary>
        [DllImport("camera_tool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string list_min_camera_info();


        /// <summary>
        /// Shared between FTJoinChannel, which resets it and waits on it, and the join-success
        /// branch of the callback, which sets it. Because it auto-resets, one signal releases one
        /// wait and then clears itself.
        /// </summary>
        public static AutoResetEvent agChannelEvent = new AutoResetEvent(false);

        /// <summary>
        /// Runs on whichever thread the native side calls it from. It logs every code, pushes the
        /// join-success work onto a separate Task so the native call returns quickly, and swallows
        /// every exception so none reaches native code.
        /// </summary>
        private static void OnAgoraSdkCallback(int code, IntPtr userdata, int datalen)
        {
            PelveNo.Instance.WriteLog(string.Format("OnAgoraSdkCallback code={0}", code), PelveNoTypeEnum.CallProcess);
            try
            {
                switch ((AgoraNotice)code)
                {
                    case AgoraNotice.EID_JOINCHANNEL_SUCCESS:
                        {
                            // Set comes first, so a waiting FTJoinChannel is released whether or
                            // not the join was cancelled meanwhile.
                            new Task(() =>
                            {
                                agChannelEvent.Set();

                                // If a cancel was requested while the join was in flight, the
                                // channel is left at once and both flags are cleared, so no talk
                                // is started.
                                if (ConsultBusinessDmn.Instance.isChannelCancelJoin)
                                {
                                    PelveNo.Instance.WriteLog("AgoraSdk.JoinChannel success, but AgCancelJoin LeaveChannel", PelveNoTypeEnum.CallProcess);
                                    LeaveChannel();
                                    ConsultBusinessDmn.Instance.isChannelJoining = false;
                                    ConsultBusinessDmn.Instance.isChannelJoininged = false;
                                }
                                else
                                {
                                    // Success path: joining ends, joined becomes true, then MVVM
                                    // Light's Messenger delivers a null string to recipients
                                    // registered under the "StartTalk" token.
                                    ConsultBusinessDmn.Instance.isChannelJoining = false;
                                    ConsultBusinessDmn.Instance.isChannelJoininged = true;

                                    Messenger.Default.Send<string>(null, "StartTalk");
                                    PelveNo.Instance.WriteLog("OnAgoraSdkCallback CommandPoster.Instance.PostCommand(CbCommandType.RequestTalk, true)", PelveNoTypeEnum.CallProcess);

                                }
                            }).Start();

                            break;
                        }

                    case AgoraNotice.EID_FIRST_REMOTE_VIDEO_DECODED:
                        {
                            PelveNo.Instance.WriteLog("AgoraSdk EID_FIRST_REMOTE_VIDEO_DECODED event", PelveNoTypeEnum.CallProcess);
                            break;
                        }
                    case AgoraNotice.EID_LEAVE_CHANNEL:
                        {
                            PelveNo.Instance.WriteLog("AgoraSdk EID_LEAVE_CHANNEL event", PelveNoTypeEnum.CallProcess);
                            break;
                        }

                    case AgoraNotice.EID_USER_OFFLINE:
                        {
                            PelveNo.Instance.WriteLog("AgoraSdk EID_USER_OFFLINE event", PelveNoTypeEnum.CallProcess);
                            break;
                        }
                    case AgoraNotice.EID_CONNECTION_LOST:
                        {
                            PelveNo.Instance.WriteLog("AgoraSdk EID_CONNECTION_LOST event", PelveNoTypeEnum.CallProcess);
                            break;
                        }
                    case AgoraNotice.EID_ERROR:
                        {
                            PelveNo.Instance.WriteLog("AgoraSdk EID_ERROR event", PelveNoTypeEnum.CallProcess);
                            break;
                        }
                }
            }
            catch { }
        }

        #region 单例实现
        /// <summary>
        /// Lock object guarding both the lazy creation and the replacement of instance.
        /// </summary>
        private static object SyncRoot = new object();
        private static AgoraSdk instance = null;

        /// <summary>
        /// The first get creates the object inside the lock. The setter can replace it, and setting
        /// null makes the next get create a fresh one.
        /// </summary>
        public static AgoraSdk Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                        Interlocked.CompareExchange(ref instance, new AgoraSdk(), null);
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
        /// The delegate handed to SetMessageCallback is held in a field of the long-lived
        /// singleton. Native code keeps only a function pointer, which does not stop the garbage
        /// collector from collecting a delegate with no managed reference.
        /// </summary>
        private AgoraCall agoracall = new AgoraCall(OnAgoraSdkCallback);
        private AgoraSdk()
        {
        }
        #endregion


        #region IOutConsultInterface 成员

        /// <summary>
        /// True only after FTInit runs to the end without an exception; it is set false on an
        /// exception and by FTUnInit. FTOutConsultImp.IsSDKAllAvaliable reads it.
        /// </summary>
        public bool IsInitSuccess { get; set; }
        
        public void FTInit()
        {
            try
            {
                PelveNo.Instance.WriteLog("AgoraSdk FTInit", PelveNoTypeEnum.CallProcess);
                // The configured FaceCameraName takes priority. If both it and
                // list_min_camera_info give an empty value, the exception below fires before Init
                // is called, and IsInitSuccess stays false.
                string appId = ConfigHelper.GetXmlConfig("Config\\Data\\AgoraConfig.xml", "AppId");
                string strCameraId = ConfigHelper.GetXmlConfig("Config\\Data\\CameraConfig.xml", "FaceCameraName");
                if (string.IsNullOrEmpty(strCameraId))
                {
                    strCameraId = AgoraSdk.list_min_camera_info();
                    if (string.IsNullOrEmpty(strCameraId))
                    {
                        throw new Exception("获取面部摄像头名称失败，请配置面部摄像头名称!");
                    }
                }
                PelveNo.Instance.WriteLog("AgoraSdk FTInit getAppid:" + appId, PelveNoTypeEnum.CallProcess);
                // The order is Init, then callback registration, then device selection.
                // SetDevice's return value is only logged, so IsInitSuccess becomes true even when
                // it reports an error.
                AgoraSdk.Init(appId);
                PelveNo.Instance.WriteLog("AgoraSdk FTInit Init", PelveNoTypeEnum.CallProcess);
                AgoraSdk.SetMessageCallback(this.agoracall);
                int iRet = AgoraSdk.SetDevice(strCameraId);
                PelveNo.Instance.WriteLog(string.Format("AgoraSdk SetDevice cameraId:{0},返回:{1}", strCameraId,iRet), PelveNoTypeEnum.CallProcess);
                IsInitSuccess = true;
                
            }
            catch (Exception ex)
            {
                IsInitSuccess = false;
                PelveNo.Instance.WriteLog("AgoraSdk FTInit exception", ex, PelveNoTypeEnum.CallProcess);
                return;
            }
        }

        /// <summary>
        /// Blocks the caller until the join-success callback arrives or 20000 ms (20 s) pass. The
        /// native JoinChannel return value is not checked, and it is what the method returns on
        /// success. On timeout it clears isChannelJoining and throws.
        /// </summary>
        public int FTJoinChannel(string channelname, string strUserId, string strUserName = "")
        {
            int iRet = 0;
            
            // Clearing a leftover signal first keeps WaitOne from returning at once because of an
            // earlier join.
            agChannelEvent.Reset();
            iRet = AgoraSdk.JoinChannel(channelname);
            // Set after the native call returns; the callback task clears it when the join
            // completes.
            ConsultBusinessDmn.Instance.isChannelJoining = true;
            PelveNo.Instance.WriteLog("isAgJoining = true", PelveNoTypeEnum.CallProcess);
            if (agChannelEvent.WaitOne(20000) == false)
            {
                ConsultBusinessDmn.Instance.isChannelJoining = false;
                PelveNo.Instance.WriteLog("AgoraSdk AgJoin 声网加入通道失败，等待消息超时!", PelveNoTypeEnum.CallProcess);
                throw new Exception("AgoraSdk 声网加入通道失败，等待超时!");
            }

            PelveNo.Instance.WriteLog(string.Format("AgoraSdk FTJoinChannel iRet={0}", iRet), PelveNoTypeEnum.CallProcess);
            return iRet;
        }

        /// <summary>
        /// Forwards directly; it does not touch the ConsultBusinessDmn join flags.
        /// </summary>
        public int FTLeaveChannel()
        {
            return AgoraSdk.LeaveChannel();
        }

        /// <summary>
        /// The window handles are passed through unchecked, and the result is logged together with
        /// both handles.
        /// </summary>
        public int FTStartTalk(IntPtr localview, IntPtr remoteview)
        {
            int iRet = AgoraSdk.StartTalk(localview, remoteview);
            PelveNo.Instance.WriteLog(string.Format("AgoraSdk FTStartTalk result={0},local={1},remote={2}", iRet,localview,remoteview), PelveNoTypeEnum.CallProcess);
            return iRet;
        }

        public int FTStartAudioTalk()
        {
            return AgoraSdk.StartAudioTalk();
        }

        public int FTStartAudioRecord(string filepath)
        {
            return AgoraSdk.StartAudioRecord(filepath);
        }

        public int FTEndAudioTalk()
        {
            return AgoraSdk.EndAudioTalk();
        }

        public int FTEndTalk()
        {
            return AgoraSdk.EndTalk();
        }

        public int FTStopAudioRecord()
        {
            return AgoraSdk.StopAudioRecord();
        }

        /// <summary>
        /// IsInitSuccess is cleared only if UnInit returns normally. On an exception it is logged,
        /// and the flag keeps its previous value.
        /// </summary>
        public void FTUnInit()
        {
            try
            {
                PelveNo.Instance.WriteLog("AgoraSdk FTUnInit", PelveNoTypeEnum.CallProcess);
                AgoraSdk.UnInit();
                IsInitSuccess = false;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("AgoraSdk FTUnInit exception", ex, PelveNoTypeEnum.CallProcess);
            }
        }


        #endregion
    }
}
