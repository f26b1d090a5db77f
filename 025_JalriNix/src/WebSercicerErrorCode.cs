namespace JalriNix
{
    /// <summary>
    /// 服务接口的返回码（APPMWebService 的 int 返回值）：0 成功
    /// </summary>
    public enum WebSercicerErrorCode
    {
        Success = 0
    }
}
