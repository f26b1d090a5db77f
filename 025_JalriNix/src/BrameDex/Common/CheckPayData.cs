/*
 * Holds one payment record as the backend returns it. Json.NET reads it from the upper-case keys
 * in the attributes, and it is reached through the payRec member of CheckPayResponse.
 */
namespace JalriNix.BrameDex.Common
{
    public class CheckPayData
    {
        [Newtonsoft.Json.JsonProperty("PAY_WAY")]
        public string PayWay { get; set; }
        [Newtonsoft.Json.JsonProperty("TRANS_TYPE")]
        public string TransType { get; set; }
        /// <summary>
        /// Only Oid and Amount are numeric. A JSON null for either makes Json.NET throw, since long
        /// and double are not nullable, while a missing key leaves zero.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("OID")]
        public long Oid { get; set; }
        [Newtonsoft.Json.JsonProperty("TRANS_SRC")]
        public string TransSrc { get; set; }
        [Newtonsoft.Json.JsonProperty("ACCT_TYPE")]
        public string AcctType { get; set; }
        [Newtonsoft.Json.JsonProperty("FEE_TYPE")]
        public string FeeType { get; set; }
        [Newtonsoft.Json.JsonProperty("ACCT_NUM")]
        public string AcctNum { get; set; }
        [Newtonsoft.Json.JsonProperty("TRANS_STATUS")]
        public string TransStatus { get; set; }
        [Newtonsoft.Json.JsonProperty("IS_NOTIFY_TF")]
        public string IsNotifyTf { get; set; }
        [Newtonsoft.Json.JsonProperty("AMOUNT")]
        public double Amount { get; set; }
        [Newtonsoft.Json.JsonProperty("ORG_CODE")]
        public string OrgCode { get; set; }
        /// <summary>
        /// TransDate and OpTime stay strings, so no date parsing happens on read.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("TRANS_DATE")]
        public string TransDate { get; set; }
        [Newtonsoft.Json.JsonProperty("IS_ALL_TF")]
        public string IsAllTf { get; set; }
        [Newtonsoft.Json.JsonProperty("TRANS_SRC_TYPE")]
        public string TransSrcType { get; set; }
        [Newtonsoft.Json.JsonProperty("OP_TIME")]
        public string OpTime { get; set; }
        [Newtonsoft.Json.JsonProperty("PAY_NUM")]
        public string PayNum { get; set; }
    }
}
