namespace LORVETRO.APP.Init
{
    public interface IInitWorker
    {
        /// <summary>
        /// 执行初始化操作
        /// </summary>
        /// <returns></returns>
        bool DoInitWork();
    }
}
