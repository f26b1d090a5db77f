/*
 * Holds the state of the current consultation in one process-wide object: business and consult
 * type, sub-type, insurance type, hospital and medical-insurance identifiers, and flags that other
 * classes read. The first read of Instance builds the object under a lock and passes it once to
 * GlobalCacheDataMng.AddData. IsCurPsychiatry, the insurance checks and IsPCFamilyDoctBusi are not
 * stored; they are recomputed from the stored fields on every read. Clear and AnyRedrectModeClear
 * reset the per-consultation fields. BusinessType, BusinessKey, RecData, dept_id, distransfer, the
 * channel-joining flags, consultChannelId and medicarePrescriptionBaseUrl keep their values
 * through both.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using SyreTia.DataDefine;
using SyreTia.Log;
using DradaRio.CacheManager;
using DradaRio.Store;
using DradaRio.SysPara;
using DradaRio.User;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.ERP.Entries;
using LORVETRO.Trade.Interface;
using JalriNix;

namespace DradaRio.Business
{
    /// <summary>
    /// Data-contract shape with four string or int members, each serialized under its property name
    /// as written, busild included.
    /// </summary>
    [DataContract]
    public class ConsultBusinessRecJsonData
    {
        [DataMember]
        public int busild { get; set; }

        [DataMember]
        public string code { get; set; }

        [DataMember]
        public string channelId { get; set; }

        [DataMember]
        public string videoType { get; set; }
    }

    /// <summary>
    /// 问诊业务逻辑内存管理
    /// </summary>
    public class ConsultBusinessDmn:IFTClear
    {
        private static ConsultBusinessDmn instance;

        private static object SyncRoot = new object();

        /// <summary>
        /// These three public channel flags start false, and neither clear path touches them, so
        /// they carry over from one consultation to the next.
        /// </summary>
        public bool isChannelJoining = false;
        public bool isChannelJoininged = false;
        public bool isChannelCancelJoin = false;
        public static ConsultBusinessDmn Instance
        {
            get
            {
                // Creation runs inside the lock, so only one thread constructs the object and
                // AddData runs once; every later read returns that same instance.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        Interlocked.CompareExchange(ref instance, new ConsultBusinessDmn(), null);
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }

                return instance;
            }
        }

        private ValmeViaType valmeViaType;
        /// <summary>
        /// 问诊类型
        /// </summary> 
        public ValmeViaType ConsultType
        {
            get { return valmeViaType; }
            set { valmeViaType = value; }
        }

        /// <summary>
        /// Starts at ConsultDoctor and is not reset by either clear method, so it keeps the last
        /// business type assigned.
        /// </summary>
        private EntryType fTEntryType = EntryType.ConsultDoctor;
        /// <summary>
        /// 业务类型
        /// </summary> 
        public EntryType BusinessType
        {
            get { return fTEntryType; }
            set { fTEntryType = value; }
        }

        /// <summary>
        /// Also starts at ConsultDoctor and survives both clears; nothing in this class copies
        /// BusinessType into it or the other way round.
        /// </summary>
        private EntryType businessKey = EntryType.ConsultDoctor;
        /// <summary>
        /// 成功登录后的业务类型，业务切换时，只会修改BusinessType
        /// </summary> 
        public EntryType BusinessKey
        {
            get { return businessKey; }
            set { businessKey = value; }
        }

        //业务类型 复诊-0
        public int theSubBusiType = -1;
        /// <summary>
        /// 业务子类型 复诊：0-普通复诊  1-会方处方 2-续方 3-用药咨询；处方审方：0-医师送审  1-处方预约(约诊)；其他业务目前未使用该字段
        /// </summary>
        public int subBusiType
        {
            get { return theSubBusiType; }
            set { theSubBusiType = value; }
        }

        private string _code;

        public string code
        {
            get { return _code; }
            set { _code = value; }
        }

        private ConsultBusinessRecJsonData recData;

        public ConsultBusinessRecJsonData RecData
        {
            get { return recData; }
            set { recData = value; }
        }

        /// <summary>
        /// 科室id，用于维护科室连续接单在线时长
        /// </summary>  
        public long dept_id { get; set; }

        /// <summary>
        /// 方便取药执行逻辑 1：到店  2：配药
        /// </summary>  
        public int  distransfer { get; set; }

        private int _diseaseClassifyId;

        /// <summary>
        /// 疾病分类类型Id
        /// </summary> 
        public int diseaseClassifyId { get { return this._diseaseClassifyId; } set { this._diseaseClassifyId = value; } }

        public bool IsCurPsychiatry
        {
            get
            {
                // True when the id, turned into text, equals the store's mentalDiseaseClassifyID
                // string. For example, id 12 matches only "12", and after a clear the id 0 is
                // compared as "0".
                return diseaseClassifyId.ToString() == StoreInfoDmn.Instance.mentalDiseaseClassifyID;
            }
        }

        /// <summary>
        /// 保险类型
        /// </summary> 
        public int  mInsuranceType { get; set; }
        public int mSecInsuranceType{get;set;}
        /// <summary>
        /// The four insurance checks each match a single value of mInsuranceType: 1, 3, 2 and 4 in
        /// the order they appear. The 0 written by the clear matches none of them, and so does any
        /// other value.
        /// </summary>
        public bool IsGuiZhouInsuranceBusiness
        {
            get
            {
                return 1 == mInsuranceType;
            }
        }

        public bool IsChengDuInsuranceBusiness
        {
            get
            {
                return 3 == mInsuranceType;
            }
        }

        public bool IsJiangShuInsuranceBusiness
        {
            get
            {
                return 2 == mInsuranceType;
            }
        }

        public bool IsWelriRenInsuranceBusiness
        {
            get
            {
                return 4 == mInsuranceType;
            }
        }

        private bool _kInTask;

        public bool kInTask
        {
            get { return _kInTask; }
            set { _kInTask = value; }
        }

        /// <summary>
        /// 是否开具中药处方
        /// </summary> 
        public int IsChineseDrugPres { get { return mIsChineseDrugPres; } set { mIsChineseDrugPres = value; } }

        /// <summary>
        /// 医生接诊权重
        /// </summary> 
        public int busiWeight { get; set; }

        public string wxToDoctorWorkstationJson { get; set; }
        /// <summary>
        /// 个人健康咨询（无药业务） 0ｆ普通业务 1免费无药 2收费无药
        /// </summary> 
        public string isPersonalHealthCare { get; set; } = "0";
        /// <summary>
        /// 个人健康咨询视频推送ID
        /// </summary> 
        public string consultChannelId = "";

        /// <summary>
        ///是否支持集团医院用户唯一标识（院内ID做为医院唯一标识）
        /// </summary>  
        public int IsPCFamilyDoctBusi
        {
            get
            {
                //若是中药业务不支持集团医院用户唯一标识
                if (ConsultType == ValmeViaType.Phar)
                {
                    return 0;
                }
                //处方审方不支持集团医院用户唯一标识
                if (BusinessType == EntryType.RecipeCheck || BusinessType == EntryType.ThirdPartyPrescription)
                {
                    return 0;
                }

               return SystemParasContainer.Instance["isPCFamilyDoctBusi"];
            }
        }

        /// <summary>
        /// 苏州医保终端数据
        /// </summary> 
        public YiBaoTerminalData yiBaoTerminalData { get; set; }

        /// <summary>
        /// 医院id
        /// </summary>  
        public string hospitalCode { get; set; }

        /// <summary>
        /// 医院id
        /// </summary>  
        public string hospitalId { get; set; }
        /// <summary>
        /// 医保院代码
        /// </summary>  
        public string ybHospitalId { get; set; }

        /// <summary>
        /// 医保病人诊断日期
        /// </summary> 
        [DataMember]
        public string diagnosisDate { get; set; }

        /// <summary>
        /// 医保处方前缀
        /// </summary> 
        public string medicarePrescriptionBaseUrl { get; set; }

        /// <summary>
        /// 是否医保（MiniSper医保：1/0  Y/N）
        /// </summary>
        public string isUseDpmtId { get; set; }

        /// <summary>
        /// 医保凭证类型
        /// </summary>
        public int dpmtBusiType { get; set; }

        /// <summary>
        /// 身份证年龄不优先
        /// </summary>
        public bool IsIDNumberAgeNotPreferred { get; set; }
        /// <summary>
        /// 多个处方
        /// </summary> 
        public List<PharmCaInfo> pharmCaList{get;set;}
        private int mIsChineseDrugPres = 0; //是否开具过中药处方  0 没开具中药处方  1 开具中药处方
        /// <summary>
        /// Delegates to AnyRedrectModeClear, so both reset paths clear exactly the same fields.
        /// </summary>
        public void Clear()
        {
            AnyRedrectModeClear();
        }

        public void AnyRedrectModeClear()
        {
            // Back to None, so the Phar case in IsPCFamilyDoctBusi stops applying until a new
            // consult type is set.
            ConsultType = ValmeViaType.None;

            code = null;

            // Goes back to -1, the starting value, not 0, because the property's summary lists 0
            // as a real sub-type.
            subBusiType = -1;

            diseaseClassifyId = 0;

            // With 0, every insurance check above reads false.
            mInsuranceType = 0;
 
            mSecInsuranceType = 0;

            wxToDoctorWorkstationJson = null;

            kInTask = false;

            // Writes the backing field directly; IsChineseDrugPres reads this field, so it reports
            // 0 afterwards.
            mIsChineseDrugPres = 0;

            // Reset to "0", the string the property starts with, not to null.
            isPersonalHealthCare = "0";

            busiWeight = 0;

            yiBaoTerminalData = null;

            hospitalCode = null;

            hospitalId = null;

            ybHospitalId = null;

            diagnosisDate = null;

            isUseDpmtId = null;

            dpmtBusiType = 0;

            IsIDNumberAgeNotPreferred = false;

            pharmCaList = null;
        }
    }
}
