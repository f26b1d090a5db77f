namespace SyreTia.DataDefine.Enum
{
    public enum ControlCostType
    {
        /// <summary>
        /// 无接口
        /// </summary>
        No = 0,
        /// <summary>
        /// ERP接口
        /// </summary>
        Erp = 1,
        /// <summary>
        /// 独立医保上传接口
        /// </summary>
        YiBao = 2,
    }
}
