/*
 * Defines the JSON shapes the client sends to and reads from the consultation backend, plus a few
 * view models and a value converter. Request types carry lower-case method and service keys next
 * to SC and V_DEVICE_NUMBER. Most default their members to empty strings, so unset keys go out as
 * empty strings rather than null. Response types pair a result string with an Info message and a
 * payload. Types deriving from ObservableObject notify WPF bindings from their property setters,
 * but Json.NET fills the attributed backing fields directly, so loading raises no change events.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Media;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Windows.Data;
using System.Security;
using System.Windows.Controls;
using SyreTia = SyreTia.Utility;

namespace JalriNix.BrameDex.Common
{
    /// <summary>
    /// 问诊插入参数
    /// </summary>
    public class DutyConsultParam
    {
        /// <summary>
        /// VStatus and VOrderStatus have no initializer, so when unset they are sent as JSON null.
        /// Every other member here goes out as an empty string instead.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("V_STATUS")]
        public string VStatus { get; set; }
        
        [Newtonsoft.Json.JsonProperty("V_ORDER_STATUS")]
        public string VOrderStatus { get; set; }

        /// <summary>
        /// Row limits travel as strings, so the caller formats any number; when none is given, the
        /// empty-string default is sent as it is.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("MAX_ROWS")]
        public string MaxRows { get; set; } = "";

        [Newtonsoft.Json.JsonProperty("MIN_ROWS")]
        public string MinRows { get; set; } = "";

        [Newtonsoft.Json.JsonProperty("USER_ID")]
        public string UserId { get; set; } = "";

        [Newtonsoft.Json.JsonProperty("USER_PHONE")]
        public string UserPhone { get; set; } = "";
        
        [Newtonsoft.Json.JsonProperty("STAFF_ID")]
        public string StaffId { get; set; } ="";
        
        [Newtonsoft.Json.JsonProperty("SC")]
        public string SC { get; set; } = "";
       
        [Newtonsoft.Json.JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; } = "";
       
        [Newtonsoft.Json.JsonProperty("method")]
        public string Method { get; set; } = "";

        [Newtonsoft.Json.JsonProperty("service")]
        public string Service { get; set; } = "";
       
    }
    /// <summary>
    /// 问诊数据源
    /// </summary>
    public class DutyConsultItem : ObservableObject
    {
        /// <summary>
        /// 机构Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ORG_ID")]
        public long OrgId { get; set; }

        /// <summary>
        /// 机构名
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ORG_NAME")]
        public string OrgName { get; set; }
        /// <summary>
        /// 办单状态
        /// -2 医生预约 -1 病人预约 0 问诊中 1 完成 2 验完 3 处方 4 订药开药医生 5 订药会诊医生 6 未诊
        /// </summary>
        [Newtonsoft.Json.JsonProperty("V_CALL_STATUS")]
        public string VCallStatus { get; set; }

        /// <summary>
        /// 医生Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("STAFF_ID")]
        public long StaffId { get; set; }

        /// <summary>
        /// 病人Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("USER_ID")]
        public long UserId { get; set; }

        /// <summary>
        /// 支付状态 1p
        /// </summary>
        [Newtonsoft.Json.JsonProperty("V_PAY_STATUS")]
        public double VPayStatus { get; set; }

        /// <summary>
        /// 头像地址
        /// </summary>
        [Newtonsoft.Json.JsonProperty("USER_IMG_ICON")]
        public string UserImgIcon { get; set; }

        /// <summary>
        /// 办单状态
        /// </summary>
        [Newtonsoft.Json.JsonProperty("V_STATUS")]
        public double VStatus { get; set; }

        /// <summary>
        /// 科室Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("DEP_ID")]
        public long DepId { get; set; }

        /// <summary>
        /// 用户手机
        /// </summary>
        [Newtonsoft.Json.JsonProperty("USER_PHONE")]
        private string userPhone;
        /// <summary>
        /// Json.NET reads USER_PHONE straight into the private userPhone field because of its
        /// attribute, so this setter and its change event run only when code assigns UserPhone
        /// after loading.
        /// </summary>
        public string UserPhone
        {
            get { return userPhone; }
            set
            {
                userPhone = value;
                // The lambda form takes the property name at compile time, so renaming UserPhone
                // keeps the event pointing at the right name.
                this.RaisePropertyChanged(() => UserPhone);
            }
        }

        /// <summary>
        /// 排诊Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("V_VIDEO_DUTY_ID")]
        public long VVideoDutyId { get; set; }

        /// <summary>
        /// 问诊Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("CONSULT_ID")]
        public long ConsultId { get; set; }

        /// <summary>
        /// 办单状态
        /// 2问诊中办过单  9订药医生已办单
        /// </summary>
        [Newtonsoft.Json.JsonProperty("V_ORDER_STATUS")]
        public string VOrderStatus { get; set; }

        /// <summary>
        /// 问诊类型
        /// 0普通问诊  2转诊医生
        /// </summary>
        [Newtonsoft.Json.JsonProperty("CONSULT_TYPE")]
        public double ConsultType { get; set; }

        /// <summary>
        /// 问诊时间
        /// </summary>
        [Newtonsoft.Json.JsonProperty("CONSULT_TIME")]
        public DateTime ConsultTime { get; set; }

        /// <summary>
        /// 科室名
        /// </summary>
        [Newtonsoft.Json.JsonProperty("DEP_NAME")]
        public string DepName { get; set; }
        [Newtonsoft.Json.JsonProperty("RN")]
        public double RN { get; set; }

        /// <summary>
        /// 医生名
        /// </summary>
        [Newtonsoft.Json.JsonProperty("STAFF_NAME")]
        public string StaffName { get; set; }

        /// <summary>
        /// 来源机构Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("V_FROM_ORG_ID")]
        public long VFromOrgId { get; set; }

        
        /// <summary>
        /// 问诊时长
        /// </summary>
        [Newtonsoft.Json.JsonProperty("V_DURATION")]
        public string VDuration { get; set; }
    }

    /// <summary>
    /// 问诊返回对象
    /// </summary>
    public class DutyConsultResponse { 
        [Newtonsoft.Json.JsonProperty("result")]
        public string result;
        /// <summary>
        /// The key is Info with a capital I; when reading, Json.NET falls back to a
        /// case-insensitive match, so info would also fill this field.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Info")]
        public string info;
        /// <summary>
        /// consultList stays null when the key is absent, so it needs a null check before
        /// iteration.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("consultList")]
        public List<DutyConsultItem> consultList;
        /// <summary>
        /// consultCount is its own value from the reply; nothing here ties it to consultList.Count.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("consultCount")]
        public int consultCount;
    }
    /// <summary>
    /// 问诊队列
    /// </summary>
    public class ConsultQueueUp
    {
        /// <summary>
        /// Ids go out as strings, so a long such as DutyConsultItem.ConsultId must be converted
        /// first, e.g. 1234 becomes the string 1234.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("CONSULT_ID")]
        public string ConsultId { get; set; } = "";

        [Newtonsoft.Json.JsonProperty("STAFF_ID")]
        public string StaffId { get; set; } = "";

        [Newtonsoft.Json.JsonProperty("USER_ID")]
        public string UserId { get; set; } = "";
       
        [Newtonsoft.Json.JsonProperty("SC")]
        public string SC { get; set; } = "";

        [Newtonsoft.Json.JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; } = "";

        [Newtonsoft.Json.JsonProperty("method")]
        public string Method { get; set; } = "";

        [Newtonsoft.Json.JsonProperty("service")]
        public string Service { get; set; } = "";
    }

    /// <summary>
    /// Nothing here sorts queueList, so code that needs a position must read QOrder rather than
    /// rely on list index.
    /// </summary>
    public class QueueInfo
    {
        [Newtonsoft.Json.JsonProperty("CONSULT_ID")]
        public string ConsultId { get; set; }

        [Newtonsoft.Json.JsonProperty("Q_ORDER")]
        public int QOrder { get; set; }
    }

    public class ConsultQueueUpResponse
    {
        [Newtonsoft.Json.JsonProperty("result")]
        public string result;
        [Newtonsoft.Json.JsonProperty("info")]
        public string info;
        /// <summary>
        /// isFirst is an int, so callers test it against a number rather than as a bool.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("isFirst")]
        public int isFirst;
        [Newtonsoft.Json.JsonProperty("queueList")]
        public List<QueueInfo> queueList;
    }

    /// <summary>
    /// 进入问诊队列
    /// </summary>
    public class CallQueue {
        
        /// <summary>
        /// Method is a property and the rest are public fields. Json.NET writes both the same way,
        /// keyed by the attributes, so the split does not change the JSON.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("method")]
        public string Method { get; set; } = "";
        [Newtonsoft.Json.JsonProperty("service")]
        public string Service = "";
       
        [Newtonsoft.Json.JsonProperty("USER_ID")]
        public string UserId = "";
        [Newtonsoft.Json.JsonProperty("STAFF_ID")]
        public string StaffId = "";
        [Newtonsoft.Json.JsonProperty("CONSULT_ID")]
        public string ConsultId = "";
        [Newtonsoft.Json.JsonProperty("Q_FROM")]
        public string QFrom = "";
        [Newtonsoft.Json.JsonProperty("USER_NAME")]
        public string UserName = "";
        [Newtonsoft.Json.JsonProperty("USER_TEL")]
        public string UserTel = "";
        [Newtonsoft.Json.JsonProperty("SC")]
        public string SC = "";
        /// <summary>
        /// This member carries the same V_DEVICE_NUMBER key as the other requests but under its own
        /// field name, so code that fills the device number must target VDeviceNumver here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumver = "";
    }

    /// <summary>
    /// 进入问诊队列返回参数
    /// </summary>
    public class CallQueueResponse {
        [Newtonsoft.Json.JsonProperty("result")]
        public string result;
        [Newtonsoft.Json.JsonProperty("Info")]
        public string info;
    }

    /// <summary>
    /// ConsultTime and VDuration are fields without initializers and go out as null unless set,
    /// while the property members default to empty strings.
    /// </summary>
    public class ConsultStatus
    {
        [Newtonsoft.Json.JsonProperty("CONSULT_TIME")]
        public string ConsultTime;
        [Newtonsoft.Json.JsonProperty("V_DURATION")]
        public string VDuration;

        [Newtonsoft.Json.JsonProperty("V_CALL_STATUS")]
        public string VcallStatus { get; set; } = "";
        /// <summary>
        /// The consult id key here is consultId in camel case, not CONSULT_ID as in ConsultQueueUp,
        /// CallQueue and GetPrescriptionInfo.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("consultId")]
        public string ConsultId { get; set; } ="";
        [Newtonsoft.Json.JsonProperty("SC")]
        public string SC { get; set; } = "";
        [Newtonsoft.Json.JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; } ="";
        [Newtonsoft.Json.JsonProperty("method")]
        public string Method { get; set; } = "";
        [Newtonsoft.Json.JsonProperty("service")]
        public string Service { get; set; } = "";
    }

    public class ConsultStatusResponse {
        [Newtonsoft.Json.JsonProperty("result")]
        public string result;
        [Newtonsoft.Json.JsonProperty("Info")]
        public string info;
    }

    /// <summary>
    /// Lower-case fields and one property are mixed here; only the attribute names reach the JSON,
    /// so the C# casing does not matter to the backend.
    /// </summary>
    public class GetPrescriptionInfo {
        [Newtonsoft.Json.JsonProperty("method")]
        public string method = "";
        [Newtonsoft.Json.JsonProperty("service")]
        public string service = "";
        [Newtonsoft.Json.JsonProperty("CONSULT_ID")]
        public string consultId = "";
        [Newtonsoft.Json.JsonProperty("SC")]
        public string SC = "";
        [Newtonsoft.Json.JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; } = "";
    }

    public class PrescriptionInfo : ObservableObject
    {
        [Newtonsoft.Json.JsonProperty("result")]
        public string result;
        [Newtonsoft.Json.JsonProperty("Info")]
        public string info;
        /// <summary>
        /// Json.NET fills this private field from prescriptList, so PrescriptList raises no event
        /// on load; assign a new list through the property to refresh bindings.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("prescriptList")]
        private List<Prescription> prescriptList;
        
        [Newtonsoft.Json.JsonProperty("LOGCAL_ORDER_NO")]
        public string logcalOrderNo;
        [Newtonsoft.Json.JsonProperty("LOGCAL_NAME")]
        public string logcalName;
        [Newtonsoft.Json.JsonProperty("LOGCAL_CODE")]
        public string logcalCode;
        /// <summary>
        /// totalAmount, totalCount and deliverAmount are kept as sent. Nothing here sums the
        /// prescriptions' totalPrice values, so editing the list locally leaves these totals
        /// unchanged.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("totalAmount")]
        public double totalAmount;
        [Newtonsoft.Json.JsonProperty("totalCount")]
        public double totalCount;
        [Newtonsoft.Json.JsonProperty("deliverAmount")]
        public double deliverAmount;
        /// <summary>
        /// IS_PAY is read as a double rather than a bool, so any test on it is a numeric compare.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("IS_PAY")]
        public double isPay;

        public List<Prescription> PrescriptList {
            get { return prescriptList; }
            set {
                prescriptList = value;
                this.RaisePropertyChanged(() => PrescriptList);
            }
        }
    }

    /// <summary>
    /// title and list are read into private fields, so Title and DrugList notify only when assigned
    /// after loading. totalPrice arrives from the backend and is not recomputed from the drugs.
    /// </summary>
    public class Prescription : ObservableObject
    {
        [Newtonsoft.Json.JsonProperty("title")]
        private string title;
        [Newtonsoft.Json.JsonProperty("V_SALE_TYPE")]
        public int vSaleType;
        [Newtonsoft.Json.JsonProperty("totalPrice")]
        public double totalPrice;
        [Newtonsoft.Json.JsonProperty("list")]
        private List<BrameDexDrug> drugList;
        public string Title {
            get { return title; }
            set {
                title = value;
                this.RaisePropertyChanged(() => Title);
            }
        }
        public List<BrameDexDrug> DrugList
        {
            get { return drugList; }
            set {
                drugList = value;
                this.RaisePropertyChanged(() => DrugList);
            }
        }
    }

    /// <summary>
    /// unitPrice and drugName are public JSON fields, while drugAmount and drugImg are private.
    /// Writing any field directly skips PropertyChanged, so edits meant for the view should go
    /// through UnitPrice, DrugAmount, DrugName and DrugImg.
    /// </summary>
    public class BrameDexDrug : ObservableObject
    {
        [Newtonsoft.Json.JsonProperty("PRESCRIPTION_LIST_ID")]
        public string prescriptionListId;
        [Newtonsoft.Json.JsonProperty("PRESCRIPTION_ID")]
        public string precriptionId;
        [Newtonsoft.Json.JsonProperty("DRUG_ID")]
        public string drugId;
        
        [Newtonsoft.Json.JsonProperty("UNIT_PRICE")]
        public double unitPrice;
        public double UnitPrice {
            get { return unitPrice; }
            set {
                unitPrice = value;
                this.RaisePropertyChanged(() => UnitPrice);
            }
        }

        [Newtonsoft.Json.JsonProperty("DRUG_AMOUNT")]
        private int drugAmount;
        public int DrugAmount {
            get { return drugAmount; }
            set {
                drugAmount = value;
                this.RaisePropertyChanged(() => DrugAmount);
            }
        }
        /// <summary>
        /// totalMoney is a plain field with no notification, and nothing here recomputes it;
        /// raising DrugAmount from 1 to 3 leaves totalMoney at its loaded value.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("TOTAL_MONEY")]
        public double totalMoney;
        [Newtonsoft.Json.JsonProperty("PAY_STYLE")]
        public int payStyle;
        [Newtonsoft.Json.JsonProperty("DRUG_NAME")]
        public string drugName;
        public string DrugName
        {
            get { return drugName; }
            set
            {
                drugName = value;
                this.RaisePropertyChanged(() => DrugName);
            }
        }
        [Newtonsoft.Json.JsonProperty("DRUG_UNIT")]
        public string drugUnit;
        [Newtonsoft.Json.JsonProperty("DRUG_IMG")]
        private string drugImg;
        public string DrugImg
        {
            get { return drugImg; }
            set
            {
                drugImg = value;
                this.RaisePropertyChanged(() => DrugImg);
            }
        }
    }

    /// <summary>
    /// addr and depCode have no initializer and go out as null when unset; all other members
    /// default to empty strings. Counts and money travel as strings, so the caller formats them,
    /// e.g. a total of 25.5 is sent as the string 25.5.
    /// </summary>
    public class AddPrescriptionOrder {
        /// <summary>
        /// C# names differ from the keys here: addr is sent as consigneeAddr and phone as
        /// consigneeMobile.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("consigneeAddr")]
        public string addr;
        [Newtonsoft.Json.JsonProperty("DEP_CODE")]
        public string depCode;
        [Newtonsoft.Json.JsonProperty("method")]
        public string method = "";
        [Newtonsoft.Json.JsonProperty("service")]
        public string service = "";
        [Newtonsoft.Json.JsonProperty("BUSINESS_ID")]
        public string businessId = "";
        [Newtonsoft.Json.JsonProperty("UUID")]
        public string UUId = "";
        [Newtonsoft.Json.JsonProperty("DRUG_AMOUNT")]
        public string DrugAmount = "";
        [Newtonsoft.Json.JsonProperty("TOTAL_MONEY")]
        public string TotalMoney = "";
        [Newtonsoft.Json.JsonProperty("PAY_DRUG_TYPE")]
        public string PayDrugType = "";
        [Newtonsoft.Json.JsonProperty("UNPAY_DRUG_TYPE")]
        public string UnPayDrugTupe = "";
        /// <summary>
        /// logcalType is a string here but an int in BrameDexDrugOrder, so copying between them
        /// needs a conversion, e.g. 1 to the string 1.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("logcalType")]
        public string logcalType = "";
        [Newtonsoft.Json.JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber = "";
        [Newtonsoft.Json.JsonProperty("consigneeMobile")]
        public string phone = "";
        [Newtonsoft.Json.JsonProperty("SC")]
        public string SC = "";
        [Newtonsoft.Json.JsonProperty("ORG_ID")]
        public string orgId = "";
    }

    /// <summary>
    /// Both data and Info deserialize into PrescriptionOrderData, so Info must be a JSON object in
    /// this reply. A plain-string Info, the form other replies here use, makes Json.NET throw.
    /// </summary>
    public class PrescriptionOrder
    {
        [Newtonsoft.Json.JsonProperty("result")]
        public string result;
        [Newtonsoft.Json.JsonProperty("data")]
        public PrescriptionOrderData data;
        [Newtonsoft.Json.JsonProperty("Info")]
        public PrescriptionOrderData info;
    }

    public class PrescriptionOrderData
    {
        [Newtonsoft.Json.JsonProperty("transSrcType")]
        public string transSrcType;
        [Newtonsoft.Json.JsonProperty("transSrc")]
        public string transSrc;
        /// <summary>
        /// payNum and payWayCode are arrays here, while GetPrescriptionPayUrl takes single strings
        /// under the same keys, so building that request from this data means choosing one element
        /// of each.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("payNum")]
        public string[] payNum;
        [Newtonsoft.Json.JsonProperty("subject")]
        public string subject;
        [Newtonsoft.Json.JsonProperty("body")]
        public string body;
        [Newtonsoft.Json.JsonProperty("amount")]
        public double amount;
        [Newtonsoft.Json.JsonProperty("oldAmount")]
        public double oldAmount;
        [Newtonsoft.Json.JsonProperty("DELIVER_MONEY")]
        public double deliverMoney;
        [Newtonsoft.Json.JsonProperty("payWayCode")]
        public string[] payWayCode;
    }


    public class GetPrescriptionPayUrl
    {
        [Newtonsoft.Json.JsonProperty("method")]
        public string method = "";
        [Newtonsoft.Json.JsonProperty("service")]
        public string service = "";
        [Newtonsoft.Json.JsonProperty("payWayCode")]
        public string payWayCode = "";
        [Newtonsoft.Json.JsonProperty("transSrcType")]
        public string transSrcType = "";
        [Newtonsoft.Json.JsonProperty("transSrc")]
        public string transSrc = "";
        [Newtonsoft.Json.JsonProperty("payNum")]
        public string payNum = "";
        /// <summary>
        /// amount is a string, so a double such as PrescriptionOrderData.amount must be formatted
        /// before it is set here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("amount")]
        public string amount = "";
        [Newtonsoft.Json.JsonProperty("merUrl")]
        public string merUrl = "";
        [Newtonsoft.Json.JsonProperty("returnUrl")]
        public string returnUrl = "";
        [Newtonsoft.Json.JsonProperty("subject")]
        public string subject = "";
        [Newtonsoft.Json.JsonProperty("body")]
        public string body = "";
    }

    public class PrescriptionPayUrl
    {
        [Newtonsoft.Json.JsonProperty("result")]
        public string result;
        [Newtonsoft.Json.JsonProperty("Info")]
        public string info;
        /// <summary>
        /// url stays null when the key is missing, so it needs a check before use.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("url")]
        public string url;
    }

    /// <summary>
    /// Only the method and service keys are sent; there is no SC or device number in this request.
    /// </summary>
    public class DrugTypeParam
    {
        [Newtonsoft.Json.JsonProperty("method")]
        public string method = "";
        [Newtonsoft.Json.JsonProperty("service")]
        public string service = "";
    }

    public class DrugTypeResponse {
        [Newtonsoft.Json.JsonProperty("result")]
        public string result;
        /// <summary>
        /// DrugTypeList stays null if drugTypeList is absent from the reply.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("drugTypeList")]
        public List<DrugType> DrugTypeList;
    }
    /// <summary>
    /// Every member, CreateTime and Status included, is a string, so no date parsing or number
    /// conversion happens on read and any format check falls to the caller.
    /// </summary>
    public class DrugType
    {
        [Newtonsoft.Json.JsonProperty("DRUG_TYPE_ID")]
        public string DrugTypeId { get; set; }
        [Newtonsoft.Json.JsonProperty("TYPE_CODE")]
        public string TypeCode { get; set; }
        [Newtonsoft.Json.JsonProperty("TYPE_NAME")]
        public string TypeName { get; set; }
        [Newtonsoft.Json.JsonProperty("DESCRIPTION")]
        public string Description { get; set; }
        [Newtonsoft.Json.JsonProperty("ORG_FLAG")]
        public string OrgFlag { get; set; }
        [Newtonsoft.Json.JsonProperty("STATUS")]
        public string Status { get; set; }
        [Newtonsoft.Json.JsonProperty("CREATE_USER")]
        public string CreateUser { get; set; }
        [Newtonsoft.Json.JsonProperty("CREATE_TIME")]
        public string CreateTime { get; set; }
    }

    /// <summary>
    /// Unlike most requests here, these fields have no initializer, so any one left unset is sent
    /// as JSON null.
    /// </summary>
    public class OrgInfoParam
    {
        [Newtonsoft.Json.JsonProperty("method")]
        public string method;
        [Newtonsoft.Json.JsonProperty("service")]
        public string service;
        [Newtonsoft.Json.JsonProperty("ORG_ID")]
        public string orgId;
    }
    public class OrgInfoResponse
    {
        [Newtonsoft.Json.JsonProperty("result")]
        public string result;
        [Newtonsoft.Json.JsonProperty("Info")]
        public string info;
        /// <summary>
        /// The orgInfo key holds one object, which is read into the single OrgInfo of orgInfos.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("orgInfo")]
        public OrgInfo orgInfos;
    }
    public class OrgInfo
    {
        [Newtonsoft.Json.JsonProperty("ORG_CODE")]
        public string orgCode;
    }

    /// <summary>
    /// With no JsonProperty attributes, Json.NET uses the member names themselves as keys, and the
    /// public field id is serialized just like the properties.
    /// </summary>
    public class ScheduleItem
    {
        public string schedulingTime { get; set; }
        public string week { get; set; }
        public int mssn { get; set; }
        public int assn { get; set; }
        public int id;
    }

    /// <summary>
    /// Only AMChecked and PMChecked raise PropertyChanged. Week, ScheduleDate, Id and the duty-info
    /// fields change silently, so a binding to them shows a new value only when it is read again.
    /// </summary>
    public class ScheduleViewItem1 : ObservableObject
    {
        /// <summary>
        /// 星期
        /// </summary>
        public string Week { get; set; }
        /// <summary>
        /// 排班日期
        /// </summary>
        public string ScheduleDate { get; set; }
        /// <summary>
        /// 上午是否选中
        /// </summary>
        private int amChecked;
        public int AMChecked
        {
            get { return amChecked; }
            set
            {
                amChecked = value;
                // The name is a string literal, so renaming AMChecked without updating it silently
                // stops the notification; the same holds for PMChecked below.
                RaisePropertyChanged("AMChecked");
            }
        }
        /// <summary>
        /// 下午是否选中
        /// </summary>
        private int pmChecked;
        public int PMChecked
        {
            get { return pmChecked; }
            set
            {
                pmChecked = value;
                RaisePropertyChanged("PMChecked");
            }
        }

        public int Id;
        /// <summary>
        /// 上午医生排班信息
        /// </summary>
        public DoctorDutyInfo AmDutyInfo;
        /// <summary>
        /// 下午医生排班信息
        /// </summary>
        public DoctorDutyInfo PmDutyInfo;
    }

    /// <summary>
    /// With no attributes, the keys are the member names. On read, Json.NET also matches keys that
    /// differ only in case, so ID fills id.
    /// </summary>
    public class SubmitReserveConsultOrderRsp
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// 排班详情ID
        /// </summary>
        public long scheduleId { get; set; }
        /// <summary>
        /// 预约人手机号码
        /// </summary>
        public string phone { get; set; }
        /// <summary>
        /// 订单金额
        /// </summary>
        public float price { get; set; }
        /// <summary>
        /// 支付流水号
        /// </summary>
        public string transNo { get; set; }
        /// <summary>
        /// 预约上门时间
        /// </summary>
        public string apptDate { get; set; }
        /// <summary>
        /// 二维码URL
        /// </summary>
        public string codeUrl { get; set; }
    }
    /// <summary>
    /// Price, Preferential and OldPrice are separate values, and nothing here derives one from
    /// another. The two pay codes are held as ImageSource objects, ready to bind to images.
    /// </summary>
    public class BrameDexOrderInfo
    {
        /// <summary>
        /// 就诊人手机号
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// 付款金额
        /// </summary>
        public float Price { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public float Preferential { get; set; }
        /// <summary>
        /// 原价
        /// </summary>
        public float OldPrice { get; set; }
        /// <summary>
        /// 支付宝交易流水
        /// </summary>
        public string TransNoZhifubao { get; set; }
        /// <summary>
        /// 微信交易流水
        /// </summary>
        public string TransNoWeixin { get; set; }
        /// <summary>
        /// 报到Id
        /// </summary>
        public long TransSrc { get; set; }
        /// <summary>
        /// 设备号
        /// </summary>
        public string VDeviceNumber { get; set; }
        /// <summary>
        /// 报到时间
        /// </summary>
        public string DutyDate { get; set; }
        /// <summary>
        ///微信付款二维码URL
        /// </summary>
        public ImageSource CodeUrl { get; set; }
        /// <summary>
        ///支付宝付款二维码URL
        /// </summary>
        public ImageSource CodeUrlZhiFuBao { get; set; }
    }

    /// <summary>
    /// Plain fields with no notification or JSON attributes. Every id here is a string, while
    /// DutyConsultItem holds DepId and its other ids as long.
    /// </summary>
    public class UserInfo {
        public string UserId;
        public string UserName;
        public string Pwd;
        public string UserTypeId;
        public string SC;
        public string VDeviceNumber;
        public string OrgId;
        public string DepId;
    }

    /// <summary>
    /// totalMoney is stored next to drugCount, drugPrice and courierPrice, and nothing here keeps
    /// it in step with them when one changes.
    /// </summary>
    public class BrameDexDrugOrder
    {
        public string ConsultId;
        public string uuid;
        public string drugName;
        public int drugCount;
        public double drugPrice;
        public double courierPrice;
        public double totalMoney;
        public string userPhone;
        public string userName;
        public string userAddr;
        public string payDrugType;
        public string unPayDrugType;
        public int logcalType;
        public string VDeviceNumber;
    }

    /// <summary>
    /// Convert unboxes the bound value as a DateTime, so a null or any other type throws; the
    /// parameter and culture arguments are unused.
    /// </summary>
    public class TimeConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            return ((DateTime)value).ToString("");
        }

        /// <summary>
        /// ConvertBack always throws, so the converter only suits bindings that never write back to
        /// the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            throw new Exception();
        }
    }
}
