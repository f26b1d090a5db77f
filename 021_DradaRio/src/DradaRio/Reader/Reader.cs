namespace DradaRio.Reader
{
    /// <summary>
    /// 流程资源的键
    /// </summary>
    public static class Reader
    {
        /// <summary>
        /// 业务费用控制类型
        /// </summary>
        public const string CONTROL_COST_TYPE_KEY = "ControlCostType";
    }
}
