/*
 * Defines the Newtonsoft.Json shapes for the paid consultation flow: creating a consultation
 * order, requesting a payment QR code, and querying a payment's status. AddConsultParam is sent to
 * create the order, and AddConsultResponse returns AddConsultData with the amount, subject, body,
 * transSrc, and arrays of pay numbers and pay-way codes. The same names reappear as single string
 * members in PayQrCodeParam, whose reply PayQrCodeResponse holds only a url. CheckPayParam carries
 * TRANS_SRC and TRANS_STATUS. Request members default to empty strings, so every key is
 * serialized.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalriNix.BrameDex.Common
{
    /// <summary>
    /// 创建视频会诊订单 请求参数
    /// </summary>
    public class AddConsultParam
    {
        /// <summary>
        /// Sent as text, though DoctorDutyInfo holds DUTY_USE_NUM as a double, so a count of 3 goes
        /// out as "3".
        /// </summary>
        [JsonProperty("DUTY_USE_NUM")]
        public string DutyUseNum { get; set; } = "";

        [JsonProperty("V_FROM_ORG_ID")]
        public string VFromOrgId { get; set; } = "";

        [JsonProperty("V_VIDEO_DUTY_ID")]
        public string VVideoDutyId { get; set; } = "";

        [JsonProperty("consultCon")]
        public string ConsultCon { get; set; } = "";

        [JsonProperty("consultType")]
        public string ConsultType { get; set; } = "";

        [JsonProperty("depId")]
        public string DepId { get; set; } = "";

        [JsonProperty("depName")]
        public string DepName { get; set; } = "";

        [JsonProperty("orgId")]
        public string OrgId { get; set; } = "";

        [JsonProperty("orgName")]
        public string OrgName { get; set; } = "";

        [JsonProperty("staffId")]
        public string StaffId { get; set; } = "";

        [JsonProperty("staffName")]
        public string StaffName { get; set; } = "";

        [JsonProperty("userId")]
        public string UserId { get; set; } = "";

        [JsonProperty("userPhone")]
        public string UserPhone { get; set; } = "";

        [JsonProperty("SC")]
        public string SC { get; set; } = "";

        [JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; } = "";

        /// <summary>
        /// A public field rather than a property. It is still serialized under V_DISCOUNT_CODE and
        /// goes out empty when no code is set.
        /// </summary>
        [JsonProperty("V_DISCOUNT_CODE")]
        public string VDiscountCode = "";

        [JsonProperty("method")]
        public string Method { get; set; } = "";

        /// <summary>
        /// The wire key comes from the attribute, so this member serializes as service despite its
        /// C# spelling.
        /// </summary>
        [JsonProperty("service")]
        public string Sevice { get; set; } = "";
    }

    /// <summary>
    /// 创建视频会诊订单 返回数据
    /// </summary>
    public class AddConsultData
    {
        [JsonProperty("msg")]
        public string Msg { get; set; }
        [JsonProperty("consultId")]
        public long ConsultId { get; set; }
        [JsonProperty("amount")]
        public double Amount { get; set; }
        /// <summary>
        /// A long here, while PayQrCodeParam.TransSrc and CheckPayParam.TransSrc are strings, so
        /// the id is passed on as text.
        /// </summary>
        [JsonProperty("transSrc")]
        public long TransSrc { get; set; }
        [JsonProperty("oldAmount")]
        public double OldAmount { get; set; }
        [JsonProperty("subject")]
        public string Subject { get; set; }
        [JsonProperty("discountAmount")]
        public double DiscountAmount { get; set; }
        [JsonProperty("body")]
        public string Body { get; set; }
        [JsonProperty("V_CREATETIME")]
        public string VCreateTime { get; set; }

        /// <summary>
        /// An array here, whereas PayQrCodeParam carries one string under payNum, and the same
        /// holds for payWayCode below.
        /// </summary>
        [JsonProperty("payNum")]
        public string[] PayNum { get; set; }

        [JsonProperty("transSrcType")]
        public string TransSrcType { get; set; }
        [JsonProperty("staffId")]
        public string StaffId { get; set; }

        [JsonProperty("payWayCode")]
        public string[] PayWayCode { get; set; }
    }

    /// <summary>
    /// 创建视频会诊订单 请求相应体
    /// </summary>
    public class AddConsultResponse
    {
        [JsonProperty("result")]
        public string result;

        [JsonProperty("data")]
        public AddConsultData Data;

        /// <summary>
        /// Uses the key Info, unlike the lower-case info of the login replies. Newtonsoft.Json
        /// falls back to case-insensitive matching on read, so either spelling fills this field.
        /// </summary>
        [JsonProperty("Info")]
        public string Info;
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 微信或者支付宝付款二维码生成 请求数据体
    /// </summary>
    public class PayQrCodeParam
    {
        /// <summary>
        /// Text form of the order amount, which AddConsultData returns as a double, so 30.5 goes
        /// out as "30.5".
        /// </summary>
        [JsonProperty("amount")]
        public string Amount { get; set; } = "";

        [JsonProperty("body")]
        public string Body { get; set; } = "";

        [JsonProperty("payNum")]
        public string PayNum { get; set; } = "";

        [JsonProperty("payWayCode")]
        public string PayWayCode { get; set; } = "";

        [JsonProperty("subject")]
        public string Subject { get; set; } = "";

        [JsonProperty("transSrc")]
        public string TransSrc { get; set; } = "";

        [JsonProperty("transSrcType")]
        public string TransSrcType { get; set; } = "";

        [JsonProperty("SC")]
        public string SC { get; set; } = "";

        [JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; } = "";

        /// <summary>
        /// Serialized under method through the attribute, whatever the C# member is called.
        /// </summary>
        [JsonProperty("method")]
        public string Mrthod { get; set; } = "";

        [JsonProperty("service")]
        public string Service { get; set; } = "";
    }

    /// <summary>
    /// 微信或者支付宝付款二维码生成 返回数据体
    /// </summary>
    public class PayQrCodeResponse
    {
        /// <summary>
        /// The only member, so any other keys in the reply are skipped on read.
        /// </summary>
        [JsonProperty("url")]
        public string Url;
    }

    /// <summary>
    /// // 查询微信订单状态轮询接口 请求数据体
    /// </summary>
    public class CheckPayParam
    {
        /// <summary>
        /// Holds the transaction id as text, matching the transSrc returned when the order was
        /// created.
        /// </summary>
        [JsonProperty("TRANS_SRC")]
        public string TransSrc { get; set; } = "";

        [JsonProperty("TRANS_STATUS")]
        public string TransStatus { get; set; } = "";

        [JsonProperty("SC")]
        public string SC { get; set; } = "";

        [JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; } = "";

        [JsonProperty("method")]
        public string Method { get; set; } = "";

        [JsonProperty("service")]
        public string Service { get; set; } = "";
    }
}
