namespace JalriNix
{
    /// <summary>
    /// 队列数据类型
    /// </summary>
    public enum QueueDataType
    {
        /// <summary>
        /// 空闲
        /// </summary>
        Free,

        /// <summary>
        /// 忙碌
        /// </summary>
        Busy,

        /// <summary>
        /// 查询药师列表及药师是否在线及当前咨询忙碌数目
        /// </summary>
        QueryDoctorAndDrugListInfo,


        /// <summary>
        /// 下线
        /// </summary>
        Offline,

        /// <summary>
        /// 查询药师列表药师是否在线及当前咨询忙碌数目
        /// </summary>
        QueryOnlineDoctorAndDrugStatus,
 
        /// <summary>
        /// 启动工作之前
        /// </summary>
        BeforeStartWork,

        /// <summary>
        /// 验证设备激活
        /// </summary>
        VerifyDevice,

        /// <summary>
        /// 更新
        /// </summary>
        Update,

        /// <summary>
        /// 关闭会诊页面
        /// </summary>
        ClosePCWin,

        /// <summary>
        /// 获取人员相关信息
        /// </summary>
        QueryOnlineDocAndDrugStatusEx,

        /// <summary>
        /// 获取门店配置信息
        /// </summary>
        GetRemoteStoreConfig,

        /// <summary>
        /// 获取门店Erp对接配置
        /// </summary>
        GetRemoteStoreERPConfig,

        /// <summary>
        /// 客户端升级新接口
        /// </summary>
        UpdateSoftVersion,

        /// <summary>
        /// 获取功能模块配置信息【确认是否开通视频上传身份证功能】
        /// </summary>
        GetFunctionConfig,

        init_url,
        init_data,
        init_UI,
        heartbeat,
        heartbeat_Task,
        HomeState,
        ConsultStart,
        CheckWindowSize,
        GetStoreStatusInfo,
        UploadOperationRecord,
        RETRIAL_TIMEOUT,
        exit_app,
    }
}
