/*
 * Request for one consultation record's detail; the constructor copies tokenId from the shared
 * RequestCachData instance, so the token current at construction time is the one sent.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;

namespace LORVETRO.Trade.APPMWebService.Entries
{
    // 请求——查询问诊记录明细
    [DataContract]
    public class QueryDetail : CommonParam
    {
        [DataMember]
        public string account; //登录用户账号

        [DataMember]
        public string tokenId; // token标识

        public QueryDetail()
        {
            this.tokenId = RequestCachData.Instance.tokenId;
        }
    }
}
