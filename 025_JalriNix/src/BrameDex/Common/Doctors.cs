/*
 * Defines the JSON shapes, mapped through Newtonsoft.Json attributes, for doctor lists, doctor
 * details and duty schedules. The request classes DoctorInfoParam and DoctorDutyParam start every
 * string at empty, so a serialized request carries each key even when the caller never set it.
 * Each response class pairs a result string with a payload: DoctorListResponse holds TibetanDoctor
 * entries, DoctorInfoResponse holds one DoctorInfo with its StaffCore score rows, and
 * DoctorDutyResponse holds DoctorDutyInfo slots. DoctorDutyInfo derives from the MvvmLight
 * ObservableObject, so a view can follow price changes made through its dutyMoney wrapper.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace JalriNix.BrameDex.Common
{
    /// <summary>
    /// One entry of a doctor list. Value-typed members such as OrgId, Sex, StaffId and UserId are
    /// not nullable, so a JSON null under those keys makes deserialization fail instead of yielding
    /// zero.
    /// </summary>
    public class TibetanDoctor
    {
        [JsonProperty("STAFF_REMARK")]
        public string StaffRemark { get; set; }

        [JsonProperty("CATEGORY_ID")]
        public string CategoryId { get; set; }

        [JsonProperty("ORG_ID")]
        public int OrgId { get; set; }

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

        [JsonProperty("GOOT_AT")]
        public string GootAt { get; set; }

        [JsonProperty("DEP_ID")]
        public long DepId { get; set; }

        [JsonProperty("STATUS")]
        public string Status { get; set; }

        [JsonProperty("AVG_NUM")]
        public double AvgNum { get; set; }

        [JsonProperty("VIDEO_TUDY_NUM")]
        public double VideoTudyNum { get; set; }

        [JsonProperty("TEMPORARY")]
        public string Temporary { get; set; }

        [JsonProperty("OP_TIME")]
        public string OpTime { get; set; }

        [JsonProperty("DEP_NAME")]
        public string DepName { get; set; }

        [JsonProperty("STAFF_NAME")]
        public string StaffName { get; set; }

        [JsonProperty("RESIDE_CITY")]
        public string ResideCity { get; set; }

        [JsonProperty("HOME_TEL")]
        public string HomeTel { get; set; }

        [JsonProperty("STAFF_TYPE_ID")]
        public double StaffTypeId { get; set; }

        [JsonProperty("STAFF_TYPE")]
        public string StaffType { get; set; }

        [JsonProperty("ORG_NAME")]
        public string OrgName { get; set; }

        [JsonProperty("STAFF_ICON")]
        public string StaffIcon { get; set; }

        [JsonProperty("VISIT_STATUS")]
        public string VisitStatus { get; set; }

        [JsonProperty("OPERATOR")]
        public double Operator { get; set; }

        [JsonProperty("LOGIN_STATUS")]
        public string LoginStatus { get; set; }

        [JsonProperty("AVGTIME")]
        public double AvgTime { get; set; }

        [JsonProperty("RN")]
        public double RN { get; set; }

        [JsonProperty("HAS_DUTY")]
        public string HasDuty { get; set; }

        [JsonProperty("STAFF_CODE")]
        public string StaffCode { get; set; }

        [JsonProperty("EV_NUM")]
        public double EvNum { get; set; }

        /// <summary>
        /// A public field with no JsonProperty, so Newtonsoft.Json maps it under its own name
        /// QueueCount rather than an upper-case key. It is the only field in this class; every
        /// other member is a property.
        /// </summary>
        public string QueueCount;
    }
    /// <summary>
    /// 专家列表返回消息
    /// </summary>
    public class DoctorListResponse
    {
        [JsonProperty("result")]
        public string result { get; set; }

        /// <summary>
        /// Filled from the key staffList. It is left null when that key is absent, and staffCount
        /// is read on its own, so nothing here ties that count to the number of entries received.
        /// </summary>
        [JsonProperty("staffList")]
        public List<TibetanDoctor> stafflist { get; set; }

        [JsonProperty("staffCount")]
        public int staffCount { get; set; }
    }

    /// <summary>
    /// 专家详情接口请求参数
    /// </summary>
    public class DoctorInfoParam
    {
        /// <summary>
        /// Held as a string, while TibetanDoctor.StaffId is a long, so a list id such as 1024 is
        /// sent as "1024". The empty defaults mean an unset member still goes out as an empty
        /// string rather than null.
        /// </summary>
        [JsonProperty("STAFF_ID")]
        public string StaffId { get; set; } = "";

        [JsonProperty("SC")]
        public string SC { get; set; } = "";

        [JsonProperty("V_DEVICE_NUMBER")]
        public string VdeviceNumber { get; set; } = "";

        [JsonProperty("method")]
        public string Method { get; set; } = "";

        [JsonProperty("service")]
        public string Service { get; set; } = "";
    }

    /// <summary>
    /// 专家详情
    /// </summary>
    public class DoctorInfo
    {
        [JsonProperty("STAFF_REMARK")]
        public string StaffRemark { get; set; }

        [JsonProperty("CATEGORY_ID")]
        public string CategoryId { get; set; }

        [JsonProperty("CARD_NO")]
        public string CardNo { get; set; }

        [JsonProperty("ORG_ID")]
        public long OrgId { get; set; }

        [JsonProperty("IS_CONSULT")]
        public string IsConsult { get; set; }

        [JsonProperty("SEX")]
        public double Sex { get; set; }

        [JsonProperty("STAFF_UNIQUE_ID")]
        public string StaffUniqueId { get; set; }

        [JsonProperty("STAFF_ID")]
        public long StaffId { get; set; }

        [JsonProperty("USER_ID")]
        public long UserId { get; set; }

        /// <summary>
        /// Nullable here, unlike the int RegNum of TibetanDoctor, so a null count reads as null
        /// instead of failing the whole detail record.
        /// </summary>
        [JsonProperty("REG_NUM")]
        public System.Nullable<double> RegNum { get; set; }

        /// <summary>
        /// Reads the JSON key staffScore into StaffCore rows. The member is named StaffCore, but
        /// the key is staffScore. The list stays null when the key is missing.
        /// </summary>
        [JsonProperty("staffScore")]
        public List<StaffCore> StaffCore { get; set; }


        [JsonProperty("GOOT_AT")]
        public string GootAt { get; set; }

        [JsonProperty("DEP_ID")]
        public long DepId { get; set; }

        [JsonProperty("STATUS")]
        public string Status { get; set; }

      

        [JsonProperty("VIDEO_TUDY_NUM")]
        public double VideoTudyNum { get; set; }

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

        /// <summary>
        /// A nullable long here, but a plain double in TibetanDoctor, so the same key is read with
        /// different types in the list and detail views.
        /// </summary>
        [JsonProperty("STAFF_TYPE_ID")]
        public System.Nullable<long> StaffTypeId { get; set; }


        [JsonProperty("ORG_NAME")]
        public string OrgName { get; set; }

        [JsonProperty("STAFF_ICON")]
        public string StaffIcon { get; set; }

        [JsonProperty("VISIT_STATUS")]
        public string VisitStatus { get; set; }

        [JsonProperty("OPERATOR")]
        public System.Nullable<double> Operator { get; set; }

        [JsonProperty("LOGIN_STATUS")]
        public string LoginStatus { get; set; }

        [JsonProperty("AVGTIME")]
        public System.Nullable<double> Avgtime { get; set; }


        [JsonProperty("HAS_DUTY")]
        public string HasDuty { get; set; }

        [JsonProperty("STAFF_CODE")]
        public string Stafcode { get; set; }

        [JsonProperty("EV_NUM")]
        public System.Nullable<double> EvNum { get; set; }
    }

    /// <summary>
    /// One score row inside a doctor's detail record. Its numeric members are all nullable, so rows
    /// with missing numbers still load.
    /// </summary>
    public class StaffCore
    { 
        [JsonProperty("BUSINESS_ID")]
        public string  BusinessId{get;set; }

        [JsonProperty("EVALUATION_TYPE_ID")]
        public Nullable<Int64> EvaluationTypeId { get; set; }

        [JsonProperty("TYPE_ID")]
        public Nullable<Int64> TypeId { get; set; }

        [JsonProperty("AVG_NUM")]
        public Nullable<Double> AvgNum { get; set; }

        [JsonProperty("EVALUATION_SCORE_ID")]
        public string EvaluationScoreId { get; set; }

        [JsonProperty("BUSINESS_TYPE")]
        public string BusinessType { get; set; }

        [JsonProperty("TYPE_CODE")]
        public string TypeCode { get; set; }

        [JsonProperty("TYPE_NAME")]
        public string TypeName { get; set; }

        [JsonProperty("EVALUATION_NUM")]
        public Nullable<Double> EvaluationNum { get; set; }

        [JsonProperty("PARENT_ID")]
        public Nullable<Int64> ParentId { get; set; }
    }

    /// <summary>
    /// 专家详情接口请求响应体
    /// </summary>
    public class DoctorInfoResponse
    {
        /// <summary>
        /// Public fields rather than properties. Newtonsoft.Json fills them the same way through
        /// the attribute names.
        /// </summary>
        [JsonProperty("result")]
        public string result;

        [JsonProperty("staffInfo")]
        public DoctorInfo doctorInfo;

        /// <summary>
        /// Not nullable, so a null price in the reply raises an error during deserialization
        /// instead of reading as zero.
        /// </summary>
        [JsonProperty("videoConsultPrice")]
        public double VideoConsultPrice;
    }

    /// <summary>
    /// 专家排班接口
    /// </summary>
    public class DoctorDutyParam
    {
        /// <summary>
        /// The request for a doctor's duty schedule. Every member is a string defaulting to empty,
        /// so ids and dates must be turned into text before sending.
        /// </summary>
        [JsonProperty("DUTY_DATE")]
        public string DutyDate { get; set; } = "";

        [JsonProperty("IS_LOAD_DUTY")]
        public string IsLoadDuty { get; set; } = "";

        [JsonProperty("STAFF_ID")]
        public string StaffId { get; set; } = "";

        [JsonProperty("SC")]
        public string SC { get; set; } = "";

        [JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; } = "";

        [JsonProperty("method")]
        public string Method { get; set; } = "";

        [JsonProperty("service")]
        public string Service { get; set; } = "";
    }

    /// <summary>
    /// 专家排班信息
    /// </summary>
    public class DoctorDutyInfo : ObservableObject
    {
        [JsonProperty("DUTY_DATE")]
        public string DutyDate { get; set; }
        [JsonProperty("VIDEO_DUTY_ID")]
        public long VideoDutyId { get; set; }
        [JsonProperty("DUTY_MAX_NUM")]
        public double DutyMaxNum { get; set; }
        [JsonProperty("CREATE_USER")]
        public double CreateUser { get; set; }
        [JsonProperty("DUTY_PERIOD_ID")]
        public long DutyPeriodId { get; set; }
        [JsonProperty("PERIOD_ID")]
        public long PeriodId { get; set; }
        [JsonProperty("PERIOD_ORG_ID")]
        public long PeriodOrgId { get; set; }
        [JsonProperty("PERIOD_NAME")]
        public string PeriodName { get; set; }
        /// <summary>
        /// Deserialization writes DUTY_MONEY straight into this plain property, which raises no
        /// change notification.
        /// </summary>
        [JsonProperty("DUTY_MONEY")]
        public double DutyMoney { get; set; }
        /// <summary>
        /// A wrapper over DutyMoney for binding. Setting it stores into DutyMoney and then raises
        /// PropertyChanged for dutyMoney, so a view bound here updates only when the price changes
        /// through this wrapper, not when DutyMoney is set directly.
        /// </summary>
        public double dutyMoney
        {
            set
            {
                DutyMoney = value;
                // The lambda form takes the property name from the expression, so the notification
                // stays correct if the property is renamed.
                RaisePropertyChanged(() => dutyMoney);
            }
            get
            {
                return DutyMoney;
            }
        }
        [JsonProperty("DUTY_STAFF_ID")]
        public long DutyStaffId { get; set; }
        [JsonProperty("PERIOD_MAX_NUM")]
        public double PeriodMaxNum { get; set; }
        [JsonProperty("DUTY_USE_NUM")]
        public double DutyUseNum { get; set; }
        [JsonProperty("CREATE_TIME")]
        public string CreateTime { get; set; }
        [JsonProperty("DUTY_ORG_ID")]
        public long DutyOrgId { get; set; }
        [JsonProperty("STAFF_NAME")]
        public string StaffName { get; set; }
        [JsonProperty("DUTY_DEP_ID")]
        public long DutyDepId { get; set; }
        [JsonProperty("START_TIME")]
        public string StartTime { get; set; }
        [JsonProperty("END_TIME")]
        public string EndTime { get; set; }
    }

    /// <summary>
    /// Pairs a duty date with an ISYY value held as a double. None of the response classes in this
    /// file embed it.
    /// </summary>
    public class DoctorDutyDate
    {
        [JsonProperty("DUTY_DATE")]
        public string DutyDate { get; set; }
        [JsonProperty("ISYY")]
        public double Isyy { get; set; }
    }

    /// <summary>
    /// 专家排班接口请求响应体
    /// </summary>
    public class DoctorDutyResponse
    {
        [JsonProperty("result")]
        public string result;

        /// <summary>
        /// Its elements are ObservableObject instances, so a bound list can show price updates made
        /// through dutyMoney.
        /// </summary>
        [JsonProperty("staffDutyList")]
        public List<DoctorDutyInfo> StaffDutyList;
    }
}
