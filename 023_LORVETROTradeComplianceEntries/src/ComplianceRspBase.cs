using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;


namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 应答实体基类
    /// </summary>
    [DataContract]
    public abstract class ComplianceRspBase:IRequestEntry
    {
        
    }    
}
