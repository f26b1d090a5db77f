/*
 * Declares the P/Invoke entry points into consult_client_sdk.dll, plus a few static wrappers that
 * add log lines around them. CustomLogin logs its full argument list before calling the export.
 * CustomPhotoStartProxy retries starting the photo preview at lower resolutions until one
 * succeeds. Several exports take managed delegates (ClientEventCallback, ConsultLogCallback,
 * SMSClientEventCallback, ScanPortCallback) that native code calls later, so callers must keep
 * those delegate instances referenced for as long as they may be called. ZenlaviaConsultSdk drives
 * its calls from here: init, uninit, UDP connection create and close, and video intercom start and
 * stop.
 */
using System;
using System.Runtime.InteropServices;
using SyreTia.Log;

namespace LORVETRO.Device.VideoSdk
{

    /// <summary>
    /// Holds only static members; an instance carries no state.
    /// </summary>
    public class ConsultSdk
    {
        /// int CS_API consult_client_sdk_init(void);		// 初始化SDK
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int ConsultSdkInit();

        /// int CS_API consult_client_sdk_uninit(void);		// 与init接口配合使用，卸载sdk
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int ConsultSdkUnit();

        // 日志回调
        public delegate void ConsultLogCallback(int level, String log_msg, IntPtr user_data);

        /// int CS_API consult_set_log_msg_callback(log_callback_t callback, void *user_data);	// 设置日志回调
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int ConsultSetLogMsgCallback(ConsultLogCallback callback, IntPtr user_data);

        /// int CS_API custom_login(const char *server_ip, int server_port, const char *name, //char *mac, const char * drugstore_id, //int need_strategy, const char *need_druggist_id, //int hospital_id, int prescription_checking, int busi_id, //const char *json_str, const char * device_type, //client_event_callback event_callback, void *user_data, bool open_heart=false);	// 登陆open_heart在调度源码已经删除
        [DllImport("consult_client_sdk.dll", EntryPoint = "CustomLogin", CallingConvention = CallingConvention.Cdecl)]
        private extern static int CustomLogin1(string server_ip, int server_port, string name,
            string mac, string drugstore_id, int need_strategy, string need_druggist_id,
            int hospital_id, int prescription_checking, int busi_id, string json_str, string device_type,
            ClientEventCallback callback, IntPtr user_data, bool open_heart);

        /// <summary>
        /// The import above is named CustomLogin1, with EntryPoint pointing at the native
        /// CustomLogin symbol, which leaves the name CustomLogin free for this logging wrapper.
        /// user_data defaults to IntPtr.Zero and open_heart to false. The native result is logged
        /// and returned unchanged, and callback must stay referenced after the call returns.
        /// </summary>
        public static int CustomLogin(string server_ip, int server_port, string name,
            string mac, string drugstore_id, int need_strategy, string need_druggist_id,
            int hospital_id, int prescription_checking, int busi_id, string json_str, string device_type,
            ClientEventCallback callback, IntPtr user_data = default(IntPtr), bool open_heart = false)
        {
            PelveNo.Instance.WriteLog("ConsultSdk CustomLogin parameters={"
                    + string.Format(@"=(server_ip={0},server_port={1},name={2},mac={3},drugstore_id={4},need_strategy={5},", server_ip, server_port, name, mac, drugstore_id, need_strategy)
                    + string.Format(@"need_druggist_id={0}, hospital_id={1}, prescription_checking={2}, busi_id={3}, json_str={4}, device_type={5}, user_data={6}, open_heart={7}", need_druggist_id, hospital_id, prescription_checking, busi_id, json_str, device_type, user_data, open_heart) + "}"
            , PelveNoTypeEnum.CallProcess);
            int iRet = CustomLogin1(server_ip, server_port, name, mac, drugstore_id
                , need_strategy, need_druggist_id, hospital_id, prescription_checking
                , busi_id, json_str, device_type, callback, user_data, open_heart);
            PelveNo.Instance.WriteLog(string.Format("ConsultSdk CustomLogin result={0}", iRet), PelveNoTypeEnum.CallProcess);
            return iRet;
        }
        /// int CS_API custom_logout(void);		// 登出
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomLogout();

        /// int CS_API consult_sdk_end_task(void);	//结束任务，结束本次咨询
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomEndTask();

        ///int CS_API custom_create_udp_connection(void);		// 创建音视频流连接通道
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomCreateUdpConnection();

        /// int CS_API custom_close_udp_connection(void);		// 退出UDP探测
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomCloseUdpConnection();

        /// int CS_API custom_start_video_intercom(void *local_hwnd, void *remote_hwnd,//int width, int height, int frame_rate, int video_bitrate，//int crop_width=0, int crop_height=0, //int sample_rate, int channels, int audio_bitrate, //int camera_index=-1);	// 开始视频通话
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomStartVideoIntercom(IntPtr local_hwnd, IntPtr remote_hwnd,
            int width, int height, int frame_rate, int video_bitrate,
            int crop_width, int crop_height,
            int sample_rate, int channels, int audio_bitrate, int camera_index = -1,
            bool encode_strech = true, bool decode_strech = true);

        /// int CS_API custom_stop_video_intercom(void);		// 停止视频通话
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomStopVideoIntercom();
        /// int CS_API custom_photo_start(void *view_hwnd, int width, int height,//int frame_rate);	// 开启拍照的预览
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomPhotoStart(IntPtr hwnd, int width, int height, int frame_rate);

        /// int CS_API custom_photo_stop(void);	// 停止拍照预览
        [DllImport("consult_client_sdk.dll", EntryPoint = "CustomPhotoStop", CallingConvention = CallingConvention.Cdecl)]
        public extern static int TakePhotoStop();

        // 保存图片接口，调用此接口后，会发出'PHOTO_PATH_EVENT'回调信息获取拍据存放路径
        /// int CS_API custom_photo(const char *pic_path);
        [DllImport("consult_client_sdk.dll", EntryPoint = "CustomPhoto", CallingConvention = CallingConvention.Cdecl)]
        public extern static int TakePhoto(string pic_path);

        /// int CS_API custom_send_file_param(const char *param);	//传输处方单结构的xml文件
        [DllImport("consult_client_sdk.dll", EntryPoint = "CustomSendFileParam", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomSendFileParam(string param);

        //int CS_API custom_photo_start_min_pixel(void *view_hwnd, int width, int height, int frame_rate);
        [DllImport("consult_client_sdk.dll", EntryPoint = "CustomPhotoStartMinPixel", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomPhotoStartMinPixel(IntPtr view_hwnd, int width, int height, int frame_rate);

        /// int CS_API custom_init_photo(client_event_callback event_callback,void* user);	// 初始化photo接口,event_callback回调函数最好实现，通道监控时候有错误情况回调 PS：回调内容不要做过多业务逻辑处理，否则发生回调卡顿
        public delegate void ClientEventCallback(int event_type, int int_val, string string_val, string json_val, IntPtr user_data);
        /// <summary>
        /// The ClientEventCallback declared above is also the callback type CustomLogin takes. The
        /// instance passed here must stay referenced while native code may still raise events on
        /// it.
        /// </summary>
        [DllImport("consult_client_sdk.dll", EntryPoint = "CustomInitPhoto", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomInitPhoto(ClientEventCallback callback, IntPtr user);

        /// SMS 登陆
        public delegate void SMSClientEventCallback(int event_type, String data, int data_len, IntPtr user);
        /// <summary>
        /// auth_data_len travels separately from the string, so the caller supplies the length the
        /// native side reads.
        /// </summary>
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int SMSLogin(string server_ip, int server_port, string auth_data, int auth_data_len, SMSClientEventCallback callback, IntPtr user);

        /// 退出SMS, 手动调用退出(回调状态DISCONNECTED会被自动调用)
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int SMSLogout();

        /// address, port扫描
        public delegate void ScanPortCallback(int state, String address, int net, IntPtr user); // state: 0 错误，1成功
        /// <summary>
        /// Both port scans report through the same ScanPortCallback shape and take the same user
        /// pointer, which is passed back to the callback.
        /// </summary>
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int ScanTcpPort(String net_address, ScanPortCallback callback, IntPtr user);

        /// UPD proxy, 扫描UDP 代理端口
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int ScanUdpProxyPort(string net_address, ScanPortCallback callback, IntPtr user);
        
        /// 发送自定义消息
        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int CustomSendCustomMsg(string customMsg);

        /// <summary>
        /// Starts the photo preview, falling back to smaller sizes when a start returns a negative
        /// code. For example, if 1920x1080 fails, it stops and tries 1280x720; if that fails,
        /// 720x480; if that fails, 640x480. hwnd and frame_rate stay the same throughout, and the
        /// first non-negative result ends the ladder.
        /// </summary>
        public static int CustomPhotoStartProxy(IntPtr hwnd, int width, int height, int frame_rate)
        {
            PelveNo.Instance.WriteLog("ConsultSdk CustomPhotoStartProxy", PelveNoTypeEnum.CallProcess);
            int iRet = ConsultSdk.CustomPhotoStart(hwnd, width, height, frame_rate);
            // A negative return counts as failure. The preview is stopped before each retry, so
            // every new start begins from a stopped state.
            if (iRet < 0)
            {
                //stop
                ConsultSdk.TakePhotoStop();
                //start 1
                iRet = ConsultSdk.CustomPhotoStart(hwnd, 1280, 720, frame_rate);
                if (iRet < 0)
                {
                    //stop
                    ConsultSdk.TakePhotoStop();
                    if (iRet < 0)
                    {
                        //stop
                        ConsultSdk.TakePhotoStop();
                        //start 2
                        iRet = ConsultSdk.CustomPhotoStart(hwnd, 720, 480, frame_rate);
                        // The 640x480 attempt is the last one. Its result is returned even when
                        // negative, and no stop follows it.
                        if (iRet < 0)
                        {
                            //stop
                            ConsultSdk.TakePhotoStop();
                            //start 3
                            iRet = ConsultSdk.CustomPhotoStart(hwnd, 640, 480, frame_rate);
                        }
                    }
                }
            }
            // Logs whichever code the ladder ended on.
            PelveNo.Instance.WriteLog(string.Format("ConsultSdk CustomPhotoStartProxy iRet={0}", iRet), PelveNoTypeEnum.CallProcess);
            return iRet;
        }

        /// <summary>
        /// The native CustomPhotoStop is imported as TakePhotoStop, so this logging wrapper can
        /// keep the native name; the code is returned unchanged.
        /// </summary>
        public static int CustomPhotoStop()
        {
            PelveNo.Instance.WriteLog("ConsultSdk CustomPhotoStop", PelveNoTypeEnum.CallProcess);
            int res = ConsultSdk.TakePhotoStop();
            PelveNo.Instance.WriteLog(string.Format("ConsultSdk CustomPhotoStop res={0}", res), PelveNoTypeEnum.CallProcess);
            return res;
        }

        /// <summary>
        /// Same pattern as CustomPhotoStop: TakePhoto is the raw import, and this wrapper logs
        /// before and after and returns the native code unchanged.
        /// </summary>
        public static int CustomPhoto(string pic_path)
        {
            PelveNo.Instance.WriteLog("ConsultSdk CustomPhoto", PelveNoTypeEnum.CallProcess);
            int res = ConsultSdk.TakePhoto(pic_path);
            PelveNo.Instance.WriteLog(string.Format("ConsultSdk CustomPhoto res={0}", res), PelveNoTypeEnum.CallProcess);
            return res;
        }
    }
}
