/*
 * Plain data classes that Newtonsoft.Json converts to and from the service's JSON; each
 * JsonProperty fixes the wire key whatever the C# property is called. The request classes
 * LoginParam, DoctorList, DoctorDetails, SearchRecord and OrderSearch each carry method and
 * service keys alongside their own fields. MainWindow serializes such an object, reloads it as a
 * key/value dictionary and signs the sorted key=value text, so the wire keys, not the C# names,
 * decide the signing order. The response classes and Lable describe what comes back. The same key
 * can be a string in one class and a number in another, so each class must match the payload it is
 * used for.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Windows.Controls;


namespace WpfDemo
{
    /// <summary>
    /// 通用json格式 包含result与data字段
    /// </summary>
    public class Lable
    {
        /// <summary>
        /// These envelope keys match what MainWindow's login handler reads through anonymous types,
        /// where result equal to success gates everything after it.
        /// </summary>
        [JsonProperty("result")]
        public string Result { get; set; }

        /// <summary>
        /// Typed as LoginResponse; members whose keys are absent from the data object keep their
        /// defaults, null for strings and 0 for numbers.
        /// </summary>
        [JsonProperty("data")]
        public LoginResponse Data { get; set; }

        [JsonProperty("info")]
        public string Info { get; set; }
    }


    #region 注册与登录
    /// <summary>
    /// BrameDexWrapper needs every property here set, because the serializer writes unset strings
    /// as null and the signing step calls GetType on each value. With ordinal sorting, the keys
    /// sign in the order LOGIN_ACCT, LOGIN_PWD, SC, USER_TYPE_ID, V_DEVICE_NUMBER, method, service,
    /// since upper-case letters sort before lower-case ones.
    /// </summary>
    public class LoginParam{

        [JsonProperty("LOGIN_ACCT")]
        public string LoginAcct { get; set; }

        [JsonProperty("LOGIN_PWD")]
        public string LoginPwd { get; set; }

        [JsonProperty("USER_TYPE_ID")]
        public string UserTypeID { get; set; }

        [JsonProperty("SC")]
        public string SC { get; set; }

        [JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("service")]
        public string Service { get; set; }
}

    /// <summary>
    /// ORG_ID binds to int and USER_ID to long, so an ORG_ID value beyond the int range makes
    /// deserialization throw.
    /// </summary>
    public class LoginResponse
    {
        [JsonProperty("LOGIN_ACCT")]
        public string LoginAcct { get; set; }
        [JsonProperty("DEP_ID")]
        public string DepId { get; set; }
        [JsonProperty("ORG_ID")]
        public int OrgId { get; set; }
        [JsonProperty("ORG_NAME")]
        public string OrgName { get; set; }
        [JsonProperty("DEP_CODE")]
        public string DepCode { get; set; }
        [JsonProperty("USER_ID")]
        public long UserId { get; set; }
        [JsonProperty("DEP_NAME")]
        public string DepName { get; set; }
        [JsonProperty("USER_NAME")]
        public string UserName { get; set; }
        [JsonProperty("MOBILE")]
        public string Mobile { get; set; }
    }
    #endregion

    #region 门诊 医生列表

    /// <summary>
    /// 门诊 医生
    /// </summary>
    public class DoctorList
    {
        /// <summary>
        /// The paging bounds travel as strings, so the caller formats the numbers, and they enter
        /// the signing text exactly as written.
        /// </summary>
        [JsonProperty("MAX_ROWS")]
        public string MaxRows { get; set; }

        [JsonProperty("MIN_ROWS")]
        public string MinRows { get; set; }

        [JsonProperty("SC")]
        public string SC { get; set; }

        [JsonProperty("V_DEVICE_NUMBER")]
        public string VdeviceNumber { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }
        /// <summary>
        /// The C# spelling does not reach the wire: JsonProperty fixes the key as service.
        /// </summary>
        [JsonProperty("service")]
        public string Sevice { get; set; }
}

#endregion
    #region 返回json格式

    /// <summary>
    /// One item of the doctor list. ORG_ID and STAFF_TYPE_ID are strings here but longs in
    /// DoctorDetailsResponse, so the two classes accept different shapes for the same keys.
    /// </summary>
    public class DoctorListResponse
    {

        [JsonProperty("STAFF_REMARK")]
        public string StaffRemark { get; set; }
        [JsonProperty("CATEGORY_ID")]
        public string CategoryId { get; set; }
        [JsonProperty("ORG_ID")]
        public string OrgId { get; set; }
        [JsonProperty("IS_CONSULT")]
        public string IsConsult { get; set; }
        /// <summary>
        /// SEX and the count fields are non-nullable ints, so a JSON null in any of them makes
        /// Newtonsoft throw rather than leave 0.
        /// </summary>
        [JsonProperty("SEX")]
        public int Sex { get; set; }
        [JsonProperty("STAFF_UNIQUE_ID")]
        public string StaffUniqueId { get; set; }
        [JsonProperty("STAFF_ID")]
        public long StaffId { get; set; }
        [JsonProperty("USER_ID")]
        public long UserId { get; set; }
        [JsonProperty("REG_NUM")]
        public int RegNum { get; set; }
        [JsonProperty("GOOT_AT")]
        public string GootAt { get; set; }
        [JsonProperty("DEP_ID")]
        public long DepId { get; set; }
        [JsonProperty("STATUS")]
        public string Status { get; set; }
        [JsonProperty("AVG_NUM")]
        public int AvgNum { get; set; }
        [JsonProperty("VIDEO_TUDY_NUM")]
        public int VideoTudyNum { get; set; }
        [JsonProperty("TEMPORARY")]
        public string Temporary { get; set; }
        [JsonProperty("OP_TIME")]
        public string OpTime { get; set; }
        [JsonProperty("DEP_NAME")]
        public string DepName { get; set; }
        [JsonProperty("STAFF_NAME")]
        public string StaffName { get; set; }
        [JsonProperty("HOME_TEL")]
        public string HomeTel { get; set; }
        [JsonProperty("STAFF_TYPE_ID")]
        public string StaffTypeId { get; set; }
        [JsonProperty("ORG_NAME")]
        public string OrgName { get; set; }
        [JsonProperty("STAFF_ICON")]
        public string StaffIcon { get; set; }
        [JsonProperty("VISIT_STATUS")]
        public string VisitStatus { get; set; }
        [JsonProperty("OPERATOR")]
        public int Operator { get; set; }
        [JsonProperty("LOGIN_STATUS")]
        public string LoginStatus { get; set; }
        [JsonProperty("AVGTIME")]
        public int AvgTime { get; set; }
        [JsonProperty("RN")]
        public int RN { get; set; }
        [JsonProperty("HAS_DUTY")]
        public string HasDuty { get; set; }
        [JsonProperty("STAFF_CODE")]
        public string StaffCode { get; set; }
        [JsonProperty("EV_NUM")]
        public int EvNum { get; set; }

    }
    #endregion

    #region 门诊 医生详情
    public class DoctorDetails
    {
        /// <summary>
        /// The staff id is sent as a string here, while both response classes bind STAFF_ID to
        /// long.
        /// </summary>
        [JsonProperty("STAFF_ID")]
        public string StaffId { get; set; }
        [JsonProperty("SC")]
        public string SC { get; set; }
        [JsonProperty("V_DEVICE_NUMBER")]
        public string VdeviceNumber { get; set; }	
        [JsonProperty("method")]
        public string Method { get; set; }
        [JsonProperty("service")]
        public string Service { get; set; }

}
    
    public class DoctorDetailsResponse
    {
        [JsonProperty("STAFF_REMARK")]
        public string StaffRemark { get; set; }
        [JsonProperty("CATEGORY_ID")]
        public string CategoryId { get; set; }
        [JsonProperty("CARD_NO")]
        public string CardNo { get; set; }
        /// <summary>
        /// ORG_ID is a long here, unlike the string in DoctorListResponse and the int in
        /// LoginResponse.
        /// </summary>
        [JsonProperty("ORG_ID")]
        public long OrgId { get; set; }
        [JsonProperty("IS_CONSULT")]
        public string IsConsult { get; set; }
        [JsonProperty("SEX")]
        public int Sex { get; set; }
        [JsonProperty("STAFF_UNIQUE_ID")]
        public string StaffUniqueId { get; set; }
        [JsonProperty("STAFF_ID")]
        public long StaffId { get; set; }
        [JsonProperty("USER_ID")]
        public long UserId { get; set; }
        [JsonProperty("REG_NUM")]
        public int RegNum { get; set; }
        [JsonProperty("BUSINESS_ID")]
        public long BusinessId { get; set; }
        [JsonProperty("EVALUATION_TYPE_ID")]
        public long EvaluationTypeId { get; set; }
        [JsonProperty("TYPE_ID")]
        public long TypeId { get; set; }
        [JsonProperty("AVG_NUM")]
        public int AvgNum { get; set; }
        [JsonProperty("EVALUATION_SCORE_ID")]
        public string EvaluationScoreId { get; set; }
        [JsonProperty("BUSINESS_TYPE")]
        public string BusinessType { get; set; }
        [JsonProperty("TYPE_CODE")]
        public string TypeCode { get; set; }
        [JsonProperty("TYPE_NAME")]
        public string TypeName { get; set; }
        [JsonProperty("EVALUATION_NUM")]
        public int EvaluationNum { get; set; }
        [JsonProperty("PARENT_ID")]
        public long ParentId { get; set; }
        [JsonProperty("GOOT_AT")]
        public string GootAt { get; set; }
        [JsonProperty("DEP_ID")]
        public long DepId { get; set; }
        [JsonProperty("STATUS")]
        public string Status { get; set; }
        [JsonProperty("VIDEO_TUDY_NUM")]
        public int VideoTudyNum { get; set; }
        [JsonProperty("TEMPORARY")]
        public string Temporary { get; set; }
        [JsonProperty("OP_TIME")]
        public string OpTime { get; set; }
        [JsonProperty("DEP_NAME")]
        public string DepName { get; set; }
        [JsonProperty("STAFF_NAME")]
        public string StaffName { get; set; }
        [JsonProperty("HOME_TEL")]
        public string HomeTel { get; set; }
        [JsonProperty("STAFF_TYPE_ID")]
        public long StaffTypeId { get; set; }
        [JsonProperty("ORG_NAME")]
        public string OrgName { get; set; }
        [JsonProperty("STAFF_ICON")]
        public string StaffIcon { get; set; }
        [JsonProperty("VISIT_STATUS")]
        public string VisitStatus { get; set; }
        [JsonProperty("OPERATOR")]
        public int Operator { get; set; }
        [JsonProperty("LOGIN_STATUS")]
        public string LoginStatus { get; set; }
        [JsonProperty("AVGTIME")]
        public int Avgtime { get; set; }
        [JsonProperty("HAS_DUTY")]
        public string HasDuty { get; set; }
        [JsonProperty("STAFF_CODE")]
        public string Stafcode { get; set; }
        [JsonProperty("EV_NUM")]
        public int EvNum { get; set; }

    }

    #endregion

    #region 查询已完成未完成的历史记录

    public class SearchRecord
    {
        [JsonProperty("MAX_ROWS")]
    public string MaxRows { get; set; }
    [JsonProperty("MIN_ROWS")]
    public string MinRows { get; set; }
    [JsonProperty("USER_ID")]
    public string UserId { get; set; }
    [JsonProperty("USER_PHONE")]
    public string UserPhone { get; set; }
    [JsonProperty("V_STATUS")]
    public string Vstatus { get; set; }
    /// <summary>
    /// There is no JsonProperty on this member, but the default contract uses the C# name, so the
    /// key is still SC.
    /// </summary>
    public string SC { get; set; }
    [JsonProperty("V_DEVICE_NUMBER")]
    public string VDeviceNumber { get; set; }
    [JsonProperty("method")]
    public string Method { get; set; }
    /// <summary>
    /// The C# name is lower-case; the wire key is service either way.
    /// </summary>
    [JsonProperty("service")]
    public string service { get; set; }
}
    #endregion

    #region 查询挂号信息
    /// <summary>
    /// Same shape as SearchRecord, except that the status key is V_ORDER_STATUS and SC is mapped
    /// explicitly.
    /// </summary>
    public class OrderSearch
    {
        [JsonProperty("MAX_ROWS")]
    public string MaxRows { get; set; }
    [JsonProperty("MIN_ROWS")]
    public string MinRows { get; set; }
    [JsonProperty("USER_ID")]
    public string UserId { get; set; }
    [JsonProperty("USER_PHONE")]
    public string UserPhone { get; set; }
    [JsonProperty("V_ORDER_STATUS")]
    public string VOrderStatus { get; set; }
    [JsonProperty("SC")]
    public string SC { get; set; }
    [JsonProperty("V_DEVICE_NUMBER")]
    public string VDeviceNumber { get; set; }
    [JsonProperty("method")]
    public string Method { get; set; }
    [JsonProperty("service")]
    public string Service { get; set; }
}
    #endregion
}
