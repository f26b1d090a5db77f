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
        CE_CUSTOM_MSG
    }
}
