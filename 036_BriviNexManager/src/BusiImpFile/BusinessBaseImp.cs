/*
 * Builds the JSON request body for a consultation entry. BuildReq copies patient, store, doctor,
 * prescription and business values from shared singletons into reqData by field name, and
 * GetJsonStr runs it and serializes the result. Subclasses create a typed ConsultJsonReq in their
 * constructors and override BuildReq. Each override calls this base first and then adds busiData
 * or other fields. The request therefore reflects whatever the singletons hold at the moment
 * GetJsonStr is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradaRio.User;
using DradaRio.Store;
using DradaRio.Doctor;
using System.Web.Script.Serialization;
using SyreTia.Reflex;
using SyreTia.Log;
using LORVETRO.Device.VideoSdk;
using LORVETRO.Trade;
using SyreTia.Utility;
using DradaRio.Business;
using System.Reflection;
using DradaRio.Prescription;
using DradaRio.SysPara;

namespace BriviNex.Manager.BusiImpFile
{
    /// <summary>
    /// 此类目前服务于非电话业务类型，所有业务类继承此类
    /// </summary>
    public class BusinessBaseImp
    {
        /// <summary>
        /// Entry type from the constructor; its integer value is written to busiType on every
        /// build.
        /// </summary>
        protected JalriNix.EntryType busiType;
        /// <summary>
        /// Request that BuildReq fills and GetJsonStr serializes. A subclass's BuildReq casts it
        /// back to the type its own constructor created, so the two must match.
        /// </summary>
        protected object reqData;
        public BusinessBaseImp(JalriNix.EntryType busiType)
        {
            this.busiType = busiType;
        }
        /// <summary>
        /// Read by BusinessDealMng.GetConsultSDKType; it is 4 here, 3 in DoctorBusiImp and 7 in
        /// JiangSuMiAuditPrescriptionBusiImp.
        /// </summary>
        public virtual int ConsultSDKType
        {
            get { return 4; }
        }
        protected virtual void BuildReq()
        {
            // A string-typed request is created only when no subclass constructor has set one, so
            // a subclass's typed request is kept and filled in place.
            if (reqData == null)
            {
                reqData = new ConsultJsonReq<string>();
            }
            InstanceAnalyze.Instance.SetInstance(reqData, "busiType", (int)busiType);
            // ftId is written only when it is non-empty.
            if (!string.IsNullOrEmpty(UserInfoDmn.Instance.ftId))
            {
                InstanceAnalyze.Instance.SetInstance(reqData, "ftId", UserInfoDmn.Instance.ftId);
            }
           
            InstanceAnalyze.Instance.SetInstance(reqData, "dept_id", ConsultBusinessDmn.Instance.dept_id);
            InstanceAnalyze.Instance.SetInstance(reqData, "diseaseClassifyId", ConsultBusinessDmn.Instance.diseaseClassifyId);

            InstanceAnalyze.Instance.SetInstance(reqData, "busiId", PrescriptionData.Instance.TaskLongId);
            InstanceAnalyze.Instance.SetInstance(reqData, "custName", UserInfoDmn.Instance.custName);
            InstanceAnalyze.Instance.SetInstance(reqData, "IDCardNo", UserInfoDmn.Instance.IDCardNo);
            InstanceAnalyze.Instance.SetInstance(reqData, "SSCardNo", UserInfoDmn.Instance.SSCardNo);
            InstanceAnalyze.Instance.SetInstance(reqData, "ElectronicCardNo", UserInfoDmn.Instance.ElectronicCardNo);
            InstanceAnalyze.Instance.SetInstance(reqData, "cardType", UserInfoDmn.Instance.cardType);
            InstanceAnalyze.Instance.SetInstance(reqData, "cardPicUrl", UserInfoDmn.Instance.cardPicUrl);
            // Store flags go out as the strings "1" or "0", and the two chain ids go out as text.
            InstanceAnalyze.Instance.SetInstance(reqData, "isCommonDrug", StoreInfoDmn.Instance.IsUseCommonDrugs ? "1":"0");
            InstanceAnalyze.Instance.SetInstance(reqData, "isMedicalInsuranceCommonDrug", StoreInfoDmn.Instance.IsUseMedicalInsuranceCommonDrugs ? "1" : "0");
            InstanceAnalyze.Instance.SetInstance(reqData, "commonDrugChainId", StoreInfoDmn.Instance.VirtChainId.ToString());
            InstanceAnalyze.Instance.SetInstance(reqData, "virtualMedicalInsuranceChainId", StoreInfoDmn.Instance.virtualMedicalInsuranceChainId.ToString());

            // Age and sex are derived only when the ID card number passes
            // IDCardNoHelper.IsCorrectFormat; otherwise neither is written here.
            if (IDCardNoHelper.IsCorrectFormat(UserInfoDmn.Instance.IDCardNo))
            {
                int sSex = -1;
                DateTime serviceDateTime = new DateTime();
                // Age is measured against the cached remote time when GetCacheRemoteTime returns
                // true, and against the local clock otherwise.
                if (!StoreInfoDmn.Instance.GetCacheRemoteTime(ref serviceDateTime, 1, 10000))
                {
                    serviceDateTime = DateTime.Now;
                }

                    sSex = IDCardNoHelper.GetSex(UserInfoDmn.Instance.IDCardNo);
                    int iage = GetAge(serviceDateTime);
                    // A non-positive age is only logged; a positive one is sent as a float, e.g.
                    // 35 becomes 35.0.
                    if (iage > 0)
                        InstanceAnalyze.Instance.SetInstance(reqData, "age", (float)iage);
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("BusinessBaseImp iage={0} ", iage));
                    }
                    // Sex is sent as text only when GetSex returns a positive value; any other
                    // value is only logged.
                    if (sSex > 0)
                    {
                        InstanceAnalyze.Instance.SetInstance(reqData, "sex", sSex.ToString());
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("BusinessBaseImp sSex=={0}", sSex));
                    }

            }

            InstanceAnalyze.Instance.SetInstance(reqData, "custMonth", UserInfoDmn.Instance.AgeMonth);
            if (!string.IsNullOrEmpty(UserInfoDmn.Instance.MobilePhoneNo))
            {
                InstanceAnalyze.Instance.SetInstance(reqData, "phoneNo", UserInfoDmn.Instance.MobilePhoneNo);
            }
            InstanceAnalyze.Instance.SetInstance(reqData, "weight", UserInfoDmn.Instance.Weight);
            InstanceAnalyze.Instance.SetInstance(reqData, "busiWeight", ConsultBusinessDmn.Instance.busiWeight);
            InstanceAnalyze.Instance.SetInstance(reqData, "distransfer", ConsultBusinessDmn.Instance.distransfer);
            InstanceAnalyze.Instance.SetInstance(reqData, "prescriptionAuditType", SystemParasContainer.Instance["kPrescriptionAuditType"]);
            InstanceAnalyze.Instance.SetInstance(reqData, "mInsuranceType", ConsultBusinessDmn.Instance.mInsuranceType);
            InstanceAnalyze.Instance.SetInstance(reqData, "mSecInsuranceType", ConsultBusinessDmn.Instance.mSecInsuranceType);
            InstanceAnalyze.Instance.SetInstance(reqData, "wxToDoctorWorkstationJson", ConsultBusinessDmn.Instance.wxToDoctorWorkstationJson);
            InstanceAnalyze.Instance.SetInstance(reqData, "isPCFamilyDoctBusi", ConsultBusinessDmn.Instance.IsPCFamilyDoctBusi);
            if (UserInfoDmn.Instance.Weight > 0)
            {
                InstanceAnalyze.Instance.SetInstance(reqData, "weight", UserInfoDmn.Instance.Weight);
            }
            InstanceAnalyze.Instance.SetInstance(reqData, "isCover", DoctorDmn.Instance.iscover);
            // Department ids are sent as a list of their ToString texts, e.g. 12 and 7 become "12"
            // and "7". Nothing is written when dpmtIds is null.
            if (DoctorDmn.Instance.dpmtIds != null)
            {
                var result = DoctorDmn.Instance.dpmtIds.Select(id => { return id.ToString(); }).ToList();
                InstanceAnalyze.Instance.SetInstance(reqData, "dpmtIds", result);
            }
         
            SetRegionId(ref reqData);
            InstanceAnalyze.Instance.SetInstance(reqData, "mac", RequestCachData.Instance.getCorrectMacOrDefault(""));
            SetYiBaoTerminalData(ref reqData);
            SetIsUseSDKasDoctor(ref reqData);

            InstanceAnalyze.Instance.SetInstance(reqData, "groupDoctors", DoctorDmn.Instance.OnlineDoctorAccountsStr);
            InstanceAnalyze.Instance.SetInstance(reqData, "diagnosisDate", ConsultBusinessDmn.Instance.diagnosisDate); 
            InstanceAnalyze.Instance.SetInstance(reqData, "presType", PrescriptionData.Instance.PresType.ToString());

            InstanceAnalyze.Instance.SetInstance(reqData, "isUseDpmtId", ConsultBusinessDmn.Instance.isUseDpmtId);
            InstanceAnalyze.Instance.SetInstance(reqData, "doctors", DoctorDmn.Instance.doctors);
            InstanceAnalyze.Instance.SetInstance(reqData, "dpmtBusiType", ConsultBusinessDmn.Instance.dpmtBusiType);
            InstanceAnalyze.Instance.SetInstance(reqData, "baseDoctors", DoctorDmn.Instance.baseDoctors);
            InstanceAnalyze.Instance.SetInstance(reqData, "ybHospitalId", ConsultBusinessDmn.Instance.ybHospitalId);
        }

        /// <summary>
        /// Returns the stored UserInfoDmn.Age when ConsultBusinessDmn prefers it over the ID number
        /// and it is positive. Otherwise it computes the age from the ID number at the given time.
        /// E.g. with the flag set and Age 35 it gives 35; with the flag set and Age 0 it falls back
        /// to the ID number.
        /// </summary>
        private static int GetAge(DateTime now)
        {
            if (ConsultBusinessDmn.Instance.IsIDNumberAgeNotPreferred && UserInfoDmn.Instance.Age > 0)
            {
                return UserInfoDmn.Instance.Age;
            }
            else
            {
                return IDCardNoHelper.GetAge(UserInfoDmn.Instance.IDCardNo, now);
            }
        }

        /// <summary>
        /// Writes isPersonalHealthCare only when it equals "1" and regionId only when the store's
        /// RegionId list is non-null and non-empty. drugType is always written.
        /// </summary>
        private void SetRegionId(ref object reqData)
        {
            PelveNo.Instance.WriteLog("SetRegionId 进入 isPersonalHealthCare==" + ConsultBusinessDmn.Instance.isPersonalHealthCare);
            if (ConsultBusinessDmn.Instance.isPersonalHealthCare == "1")
            {
            InstanceAnalyze.Instance.SetInstance(reqData, "isPersonalHealthCare", ConsultBusinessDmn.Instance.isPersonalHealthCare);
            }
            if(StoreInfoDmn.Instance.RegionId !=null && StoreInfoDmn.Instance.RegionId.Count > 0 )
            {
                InstanceAnalyze.Instance.SetInstance(reqData, "regionId", StoreInfoDmn.Instance.RegionId);
            }
            InstanceAnalyze.Instance.SetInstance(reqData, "drugType", PrescriptionData.Instance.DrugType);
        }

        private void SetYiBaoTerminalData(ref object reqData)
        {
            if (reqData == null)
            {
                return;
            }

            // Starts from the Clone() of the stored terminal data, or from a new YiBaoTerminalData
            // when none is stored, so yiBaoData is always written with at least hospitalCode.
            YiBaoTerminalData yiBaoTerminalData = ConsultBusinessDmn.Instance.yiBaoTerminalData?.Clone();
            if (yiBaoTerminalData == null)
                yiBaoTerminalData = new YiBaoTerminalData();

            yiBaoTerminalData.hospitalCode = ConsultBusinessDmn.Instance.hospitalCode;

            InstanceAnalyze.Instance.SetInstance(reqData, "yiBaoData", yiBaoTerminalData);



        }
        /// <summary>
        /// isUseSDKasDoctor stays 0 whenever FTOutConsultImp reports that the SDKs are not all
        /// available, and that case is logged.
        /// </summary>
        private void SetIsUseSDKasDoctor(ref object reqData)
        {
            int useSDKAsDoctor = 0;
            if (FTOutConsultImp.IsSDKAllAvaliable)
            {
                // The parameter is inverted: UseSameSdkAsDoctor 0 gives 1, and any other value
                // gives 0.
                useSDKAsDoctor = SystemParasContainer.Instance["UseSameSdkAsDoctor"] == 0 ? 1 : 0;
            }
            else
            {
                PelveNo.Instance.WriteLog("有视频SDK初始化失败，所以只使用云杉SDK");
            }
            InstanceAnalyze.Instance.SetInstance(reqData, "isUseSDKasDoctor", useSDKAsDoctor);
        }

        /// <summary>
        /// 250过渡方案
        /// </summary>
        private void SetStoreCfgDic()
        {
            // If reqData's type has a storeConfigDic property, its value is replaced with a new
            // empty instance of the property's type. Any exception is swallowed and the request is
            // left as it was. This includes the cast to Dictionary<string, string> failing for
            // another type.
            try
            {
                PropertyInfo prop = reqData.GetType().GetProperty("storeConfigDic");
                if (prop != null)
                {
                    object value = prop.GetValue(reqData, null);
                    value = Activator.CreateInstance(prop.PropertyType);
                    Dictionary<string, string> dicTemp = (Dictionary<string, string>)value;
                    prop.SetValue(reqData, value, null);
                }
            }
            catch { }

        }
        /// <summary>
        /// Runs the virtual BuildReq, so a subclass override fills its own fields, then serializes
        /// reqData with JavaScriptSerializer. Every call rebuilds all fields from the current
        /// singleton state.
        /// </summary>
        public string GetJsonStr()
        {
            BuildReq();
            JavaScriptSerializer javaSer = new JavaScriptSerializer();
            return javaSer.Serialize(reqData);
        }
        [Obsolete]
        public virtual string GetJsonStrOld()
        {
            // Returns an empty string when ftId is empty, and otherwise a JSON object holding only
            // ftId, e.g. {"ftId":"abc"}.
            string strRet = "";
            if (!string.IsNullOrEmpty(UserInfoDmn.Instance.ftId))
            {
                JavaScriptSerializer javaSer = new JavaScriptSerializer();
               strRet= javaSer.Serialize(new
                {
                    ftId = UserInfoDmn.Instance.ftId
                });
            }
            return strRet;
        }
    }
}
