/*
 * Stores doctor lists in four dictionaries keyed by doctor service interface: all doctors, current
 * doctors, doctors shown in the full list, and doctors grouped by an integer key. Every getter and
 * setter picks its key the same way. It uses YiBaoHospitalDoctor when the business key is
 * JinagSuMi or when the selected interface equals the enum's default value, and
 * doctorServiceInterfaceEnum otherwise. Getters return null for a key that was never set, and
 * setters replace any existing entry.
 */
using SyreTia.DataDefine;
using SyreTia.DataDefine.Entity;
using DradaRio.Business;
using DradaRio.CacheManager;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using GalaSoft.MvvmLight;
using JalriNix;
using System;
using System.Collections.Generic;

namespace DradaRio.Doctor
{
    /// <summary>
    /// 医生数据相关的领域模型
    /// </summary>
    public class DoctorListDmn : IFTClear
    {
        /// <summary>
        /// 单例实例变量
        /// </summary>
        private static DoctorListDmn instance;

        /// <summary>
        /// 线程锁（确保线程安全用）
        /// </summary>
        private static object SyncRoot = new Object();

        public DoctorListDmn()
        {
        }

        public static DoctorListDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new DoctorListDmn();
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
            // Replacing or nulling the instance drops every stored map with it; the next get
            // builds empty ones.
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }

        /// <summary>
        /// These explicit implementations can only be called through IFTClear; only the interface
        /// selection is reset, and all four maps keep their lists across both clear calls.
        /// </summary>
        void IFTClear.AnyRedrectModeClear()
        {
            doctorServiceInterfaceEnum = DoctorServiceInterface.InsuranceDoctor;
        }
        void IFTClear.Clear()
        {

        }

        /// <summary>
        /// A public field read by every getter and setter; DoctorDmn's clearing also writes
        /// InsuranceDoctor here.
        /// </summary>
        public DoctorServiceInterface doctorServiceInterfaceEnum = DoctorServiceInterface.InsuranceDoctor;


        /// <summary>
        /// Lists are stored by reference, so changes a caller makes to a returned list are seen by
        /// later readers of the same key.
        /// </summary>
        private Dictionary<DoctorServiceInterface, List<DoctorInfo>> allDoctorMap = new Dictionary<DoctorServiceInterface, List<DoctorInfo>>();
        private Dictionary<DoctorServiceInterface, List<DoctorInfo>> currentDoctorMap = new Dictionary<DoctorServiceInterface, List<DoctorInfo>>();
        private Dictionary<DoctorServiceInterface, List<DoctorInfo>> canDisplayInAllDoctorMap = new Dictionary<DoctorServiceInterface, List<DoctorInfo>>();
        private Dictionary<DoctorServiceInterface, Dictionary<int, List<DoctorInfo>>> diseaseDoctorsMap = new Dictionary<DoctorServiceInterface, Dictionary<int, List<DoctorInfo>>>();
        public bool isGetYiBaoDoctor()
        {
            if (ConsultBusinessDmn.Instance.BusinessKey == EntryType.JinagSuMi)
            {
                return true;
            }
            // default(DoctorServiceInterface) is whichever member has value 0; if that is
            // InsuranceDoctor, the value set by clearing also routes to the YiBao lists.
            if (doctorServiceInterfaceEnum == default(DoctorServiceInterface))
            {
                return true;
            }
            return false;
        }
        public List<DoctorInfo> GetCurrentDoctorList()
        {
            if (isGetYiBaoDoctor())
            {
                return GetMapValue(this.currentDoctorMap, DoctorServiceInterface.YiBaoHospitalDoctor);
            }
            return GetMapValue(this.currentDoctorMap, doctorServiceInterfaceEnum);
        }
        public bool SetCurrentDoctorList(List<DoctorInfo> doctorList)
        {

            if (isGetYiBaoDoctor())
            {
                return SetMap(this.currentDoctorMap, DoctorServiceInterface.YiBaoHospitalDoctor, doctorList);
            }
            return SetMap(this.currentDoctorMap, doctorServiceInterfaceEnum, doctorList);
        }
        public List<DoctorInfo> GetAllDoctors()
        {
            if (isGetYiBaoDoctor())
            {
                return GetMapValue(this.allDoctorMap, DoctorServiceInterface.YiBaoHospitalDoctor);
            }
            return GetMapValue(this.allDoctorMap, doctorServiceInterfaceEnum);
        }
        public bool SetAllDoctors(List<DoctorInfo> doctorList)
        {

            if (isGetYiBaoDoctor())
            {
                return SetMap(this.allDoctorMap, DoctorServiceInterface.YiBaoHospitalDoctor, doctorList);
            }
            return SetMap(this.allDoctorMap, doctorServiceInterfaceEnum, doctorList);
        }
        public List<DoctorInfo> GetCanDisplayInAllDoctor()
        {
            if (isGetYiBaoDoctor())
            {
                // Reads this object's map but calls GetMapValue on the static instance, which uses
                // only its arguments, so the result matches as long as instance is not null.
                return instance.GetMapValue(this.canDisplayInAllDoctorMap, DoctorServiceInterface.YiBaoHospitalDoctor);
            }
            return instance.GetMapValue(this.canDisplayInAllDoctorMap, doctorServiceInterfaceEnum);
        }
        public bool SetCanDisplayInAllDoctor(List<DoctorInfo> doctorList)
        {

            if (isGetYiBaoDoctor())
            {
                return SetMap(this.canDisplayInAllDoctorMap, DoctorServiceInterface.YiBaoHospitalDoctor, doctorList);
            }
            return SetMap(this.canDisplayInAllDoctorMap, doctorServiceInterfaceEnum, doctorList);
        }
        public Dictionary<int, List<DoctorInfo>> GetDiseaseDoctors()
        {
            if (isGetYiBaoDoctor())
            {
                return GetMapValue(diseaseDoctorsMap, DoctorServiceInterface.YiBaoHospitalDoctor);
            }
            return GetMapValue(diseaseDoctorsMap, doctorServiceInterfaceEnum);
        }
        public bool SetDiseaseDoctors(Dictionary<int, List<DoctorInfo>> value)
        {

            if (isGetYiBaoDoctor())
            {
                return SetMap(diseaseDoctorsMap, DoctorServiceInterface.YiBaoHospitalDoctor, value);
            }
            return SetMap(diseaseDoctorsMap, doctorServiceInterfaceEnum, value);
        }


        private T GetMapValue<T>(Dictionary<DoctorServiceInterface, T> doctorsMap, DoctorServiceInterface type)
        {
            // A missing key gives default(T), which is null for the list and dictionary types used
            // here, so a missing entry looks the same as one stored as null.
            if (doctorsMap.ContainsKey(type))
            {
                return doctorsMap[type];
            }
            return default(T);
        }
        private bool SetMap<T>(Dictionary<DoctorServiceInterface, T> doctorsMap, DoctorServiceInterface type, T doctorList)
        {
            try
            {
                // Remove then Add means setting a key twice keeps only the later value; null
                // values are stored as given.
                if (doctorsMap.ContainsKey(type))
                {
                    doctorsMap.Remove(type);
                }
                doctorsMap.Add(type, doctorList);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
