using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 合规上传个案请求参数
    /// </summary>
    [DataContract]
    public class UploadCaseReq:ComplianceReqBase
    {        
        /// <summary>
        /// 客户个案ID列表（一组字符串）
        /// </summary>
        [DataMember]
        public List<string> caseList { get; set; }       
        
        /// <summary>
        /// 账号ID
        /// </summary>
        [DataMember]
        public string ftId { get; set; }

       
    }
}
