namespace LORVETRO.Trade.Interface.CommonEntry
{
    /// <summary>
    /// 请求通用入参
    /// </summary>
    public class RequestBase: IRequestEntry
    {
       
    }
}
