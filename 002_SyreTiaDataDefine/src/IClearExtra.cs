namespace SyreTia.DataDefine
{
    /// <summary>
    /// 清除额外数据
    /// </summary>
    public interface IClearExtra
    {
        /// <summary>
        /// 清除额外弹窗
        /// </summary>
        void ClearExtraWindow();
    }


}
