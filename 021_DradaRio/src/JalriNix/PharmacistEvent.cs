/*
 * Enumerates the events a pharmacist consultation session can report, from matching and queueing
 * through video, prescription checks and disconnection. Only the first member has an explicit
 * value, 0, so each later member takes the next integer in declaration order and all 85 are
 * distinct.
 */
namespace JalriNix
{
    /// <summary>
    /// 咨询药师事件 - 在确保药师在线时，可以进入创建咨询模式。
    /// </summary>
    public enum PharmacistEvent
    {
        /// <summary>
        /// 咨询匹配失败
        /// </summary>
        CE_MATCH_FAILED = 0,

        /// <summary>
        /// 咨询创建成功
        /// </summary>
        CE_MATCH_SUCCEED,

        /// <summary>
        /// 排队触发
        /// </summary>
        CE_MATCH_WAIT,


        /// <summary>
        /// 药剂师接受了药品
        /// </summary>
        CE_DRUGGIST_RECV_TASK,


        /// <summary>
        /// 药剂师处理完成 - 已经推送的药物，药剂师已经处理完。
        /// </summary>
        CE_DRUGGIST_END_TASK,

        /// <summary>
        /// 药剂师下线
        /// </summary>
        CE_DRUGGIST_OFFLINE,

        /// <summary>
        /// 药剂师异常终止
        /// </summary>
        CE_DRUGGIST_EXCEPTION_END,

        /// <summary>
        /// 服务器连接遇到异常
        /// </summary>
        CE_DISCONNECTED,


        /// <summary>
        /// 视频建立成功后，推送UDP消息通道已经建立
        /// </summary>
        CE_UDP_ESTABLISH,


        /// <summary>
        /// 药剂师推荐药物
        /// </summary>
        CE_PUSH_DRUG,

        /// <summary>
        /// 药剂师离开
        /// </summary>
        CE_LEAVE,

        /// <summary>
        /// 截屏
        /// </summary>
        CE_SCREENSHOT,

        /// <summary>
        /// 处方一致性检查
        /// </summary>
        CE_PRESCRIPT_CHECK,

        /// <summary>
        /// 登录成功
        /// </summary>
        CE_LoginSuccess,

        /// <summary>
        /// 关闭视频
        /// </summary>
        CE_VIDEO_CLOSE,

        /// <summary>
        /// 打开视频
        /// </summary>
        CE_VIDEO_OPEN,

        /// <summary>
        /// 匹配药师服务
        /// </summary>
        CE_MATCH_CHANGE,

        /// <summary>
        /// 自定义类型消息
        /// </summary>
        CE_CUSTOM_MSG,

        /// <summary>
        /// This member is implicitly 18, one past CE_CUSTOM_MSG. Inserting or reordering any member
        /// above it shifts the numbers of everything after it, which matters wherever these values
        /// are stored or compared as integers.
        /// </summary>
        P_ON_MATCH_USER_CHANGE,
        P_ON_CONNECT_SERVER,
        P_ON_START_TALK,
        P_ON_FIND_DOCTOR,
        P_ON_CONN_QUIT,
        P_ON_CONNECT_DOCTOR_SERVER,
        P_CONSULT_OVER,
        /// <summary>
        /// CE_NONE is 25, not 0; a default or zero-initialised value of this enum is
        /// CE_MATCH_FAILED.
        /// </summary>
        CE_NONE,
        CE_READY,
        CE_ERROR,
        CE_EXCEPTION,
        CE_RECV,
        CE_START_TALK,
        CE_OVER_TALK,
        CE_START_VIDEO,
        CE_PEER_BEG_TALK,
        CE_PEER_DISCONNECT,
        CE_CHAT_END,
        CE_CHAT_DISCONNECTED,
        CE_CONNECTION_CLOSED,
        CE_CONN_SUES,
        CE_AUDIT_RESULT,
        CE_BUS_TIMEOUT,
        CE_SET_BUS_STATUS,
        CE_DEVICE_STOP_CONSULTATION,
        CE_NORMAL_STOP_CONSULTATION,
        CE_START_CONSULTATION,
        CE_TIMEOUT_OF_CONSULTATION,
        CE_NO_CONSULT,
        /// <summary>
        /// These three members are separate values, 47, 48 and 49, so a check for one of them does
        /// not match the others.
        /// </summary>
        CE_NOT_ONLINE,
        CE_NO_ONLINE,
        CE_OFF_LINE,
        CE_NOT_FIND_SUITABLE,
        CE_PHARMACIST_ONLINE_BUT_BUSY,
        CE_DRUGGIST_EXIT,
        CE_DRUGGIST_TIMEOUT_EXIT,
        CE_PHARM_LOGOUT,
        CE_INSTANCE_END,
        CE_TASK_OVER,
        CE_TRANSFER_END,
        CE_MATCH_RESET,
        CE_QUEUE_ORDER,
        CE_SERVICE_START,
        CE_SSS_PROGRESS,
        CE_UPDATE_LIVE_VIDEO,
        CE_INSURANCE_ZYREG_OK,
        CE_OFFLINGISTIC_ARRIVAL,
        ChangeDoctorEvent,
        ChangeDoctorWithReason,
        CustomPhotoFinished,
        DoctorChildComEvent,
        ElPrescriptionDisplayEvent,
        EndTaskEvent,
        /// <summary>
        /// This is an ordinary sequential member, 71; its name does not set its value.
        /// </summary>
        Failcode_08_0002,
        MSG_IDENTITY_CAPTURE,
        ModifyPrescriptionEvent,
        NotifyRevisitDrugInfoEvent,
        PharmacistUpdateDrugCountEvent,
        RefuseCurrConsultEvent,
        RefuseCurrConsultTransferEvent,
        RegressionDoctorCallCancelEvent,
        TakeSnapshot,
        call_endTask,
        call_status_notify,
        call_task_pause,
        guangbo_syste_started_fail,
        /// <summary>
        /// This is the highest value, 84.
        /// </summary>
        guangbo_syste_started_success,
    }
}
