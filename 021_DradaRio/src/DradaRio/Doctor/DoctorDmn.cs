/*
 * Provides doctor lookups and filters built on DoctorListDmn's lists, and holds doctor-switching
 * settings, all in one lazily created instance registered with the global cache manager. Account
 * lookups search DoctorListDmn's full list for the active interface first and call the web service
 * only after a miss. Online filtering keeps doctors whose status is not 2 and whose account is
 * non-empty, and the account helpers turn such lists into "|"-joined strings. Clearing resets the
 * switching settings, empties DoctorStatuses and sets DoctorListDmn's interface back to
 * InsuranceDoctor.
 */
using SyreTia.DataDefine;
using SyreTia.DataDefine.Entity;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.Business;
using DradaRio.CacheManager;
using DradaRio.Service;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using GalaSoft.MvvmLight;
using JalriNix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DradaRio.Doctor
{
    /// <summary>
    /// APPM医生管理类
    /// </summary>
    public class DoctorDmn : ObservableObject, IFTClear
    {
        /// <summary>
        /// 单例实例变量
        /// </summary>
        private static DoctorDmn instance;

        /// <summary>
        /// 线程锁（确保线程安全用）
        /// </summary>
        private static object SyncRoot = new Object();

        /// <summary>
        /// 获取DoctorDmn单例（线程安全的单例）
        /// </summary>
        public static DoctorDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new DoctorDmn();
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
            // Lets callers replace the shared instance; setting null makes the next get build and
            // register a fresh one.
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }

        public string OnlineDoctorAccountsStr { get; set; }

        private List<DoctorStatus> doctorStatuses;
        public List<DoctorStatus> DoctorStatuses
        {
            get { return doctorStatuses; }
            // The MVVM Set helper stores the list and raises a change notification for
            // DoctorStatuses only when the new value differs from the old one.
            set { Set(() => DoctorStatuses, ref doctorStatuses, value); }
        }

        public List<string> baseDoctors { get; set; }

        public List<long> titleIds { get; set; }

        /// <summary>
        /// Searches only the GetAllDoctors list for the current interface, using exact,
        /// case-sensitive matching, and the first match wins. It returns false without touching
        /// doctor when that list is null or empty, or when account is null or empty.
        /// </summary>
        public bool GetDoctorInfoByAccount(string account, ref DoctorInfo doctor)
        {
            List<DoctorInfo> currentDoctors = DoctorListDmn.Instance.GetAllDoctors();
            if (currentDoctors?.Count > 0 && !string.IsNullOrEmpty(account))
            {
                foreach (var doc in currentDoctors)
                {
                    if (account.Equals(doc?.account))
                    {
                        doctor = doc;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tries the cached list once, then calls the web service up to times attempts and stops at
        /// the first return code 0. For example, times 0 or -3 becomes 1, so a cache miss leads to
        /// exactly one service call.
        /// </summary>
        public bool GetDoctorInfo(string account, ref DoctorInfo doctor, int times = 1)
        {
            if (times <= 0)
            {
                times = 1;
            }
            if (GetDoctorInfoByAccount(account, ref doctor))
            {
                return true;
            }
            for (int i = times; i > 0; i--)
            {
                int ret = DradaRio.Service.APPMWebService.Instance.GetDoctorInfo(account, ref doctor);
                if (ret == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 获取在线医生列表
        /// </summary>
        /// <returns></returns>
        public List<DoctorInfo> GetOnlineDoctor(List<DoctorInfo> doctors)
        {
            // Returns null, not an empty list, for null or empty input, while a non-empty input
            // with nobody online gives an empty list, so callers must handle both.
            List<DoctorInfo> onlineDoctors = null;
            if (doctors != null && doctors.Count > 0)
            {
                onlineDoctors = new List<DoctorInfo>();
                foreach (var doc in doctors)
                {
                    if (doc != null && doc.status != 2)
                    {
                        if (!string.IsNullOrEmpty(doc?.account))
                        {
                            onlineDoctors.Add(doc);
                        }
                    }
                }
            }
            return onlineDoctors;
        }

        public List<string> GetCurrentDoctorOnlineAccounts()
        {
            // Yields null both when the current list is null or empty and when nobody in it is
            // online, because GetDoctorAccounts turns an empty list into null.
            List<DoctorInfo> onlineDoctors = GetOnlineDoctor(DoctorListDmn.Instance.GetCurrentDoctorList());
            return GetDoctorAccounts(onlineDoctors);
        }

        public string GetOnlineDoctorAccountsStr(List<DoctorInfo> doctors)
        {
            List<DoctorInfo> onlineDoctors = GetOnlineDoctor(doctors);
            List<string> accounts = GetDoctorAccounts(onlineDoctors);
            return GetAccountsStr(accounts);
        }

        public List<string> GetDoctorAccounts(List<DoctorInfo> doctors)
        {
            if (doctors == null || doctors.Count == 0)
            {
                return null;
            }
            List<string> accounts = new List<string>();
            foreach (var doc in doctors)
            {
                if (!string.IsNullOrEmpty(doc?.account))
                {
                    accounts.Add(doc.account);
                }
            }
            return accounts;
        }

        public string GetAccountsStr(List<string> accounts)
        {
            if (accounts == null || accounts.Count == 0)
            {
                return null;
            }
            // Aggregate without a seed needs at least one element, which the check above ensures;
            // ["a","b","c"] gives "a|b|c", and a single account comes back unchanged.
            return accounts.Aggregate((x, y) => x + "|" + y);
        }
        #region 切换医生
        /// <summary>
        /// 是否覆盖医生
        /// </summary>
        public int iscover { get; set; }
        /// <summary>
        /// 标识学科id
        /// </summary>
        public List<long> dpmtIds { get; set; }
        /// <summary>
        /// 固定医生列表
        /// </summary>
        public List<DoctorData> doctors { get; set; }
        /// <summary>
        /// 标识类型id
        /// </summary>
        public List<long> professionalTitleIds { get; set; }

        /// <summary>
        /// Copies only isCover and selectDpmtIds, leaving doctors and professionalTitleIds as they
        /// were; a null argument changes nothing.
        /// </summary>
        public void CopyFromWechatData<T>(WeChatCallBackData<T> data)
        {
            if (data != null)
            {
                this.iscover = data.isCover;
                this.dpmtIds = data.selectDpmtIds;
            }
        }
        #endregion

        #region 药师执业点查看药师信息

        public List<DoctorInfo> drugList { get; set; }
        public void GetDrugDetail(string account, out DoctorInfo drug)
        {
            // Find gives null when no account matches; drugList must already be set, because Find
            // is called on it directly.
            drug = drugList.Find(d => d.account == account);
        }
        #endregion

        /// <summary>
        /// 清空数据(单个科室问诊模式用，重定向的时候会失效)
        /// </summary>
        public void Clear()
        {
            AnyRedrectModeClear();
        }
        /// <summary>
        /// 任何重定向模式下都会清理
        /// </summary>
        public void AnyRedrectModeClear()
        {
            iscover = 0;
            dpmtIds = null;
            professionalTitleIds = null;
            OnlineDoctorAccountsStr = null;
            // Empties the existing list in place instead of replacing it, so no DoctorStatuses
            // change notification is raised; a null list is skipped.
            DoctorStatuses?.Clear();
            doctors = null;
            baseDoctors = null;
            // Also resets the shared selector, so afterwards DoctorListDmn uses the
            // InsuranceDoctor lists unless isGetYiBaoDoctor sends it to the YiBao ones.
            DoctorListDmn.Instance.doctorServiceInterfaceEnum = DoctorServiceInterface.InsuranceDoctor;
        }
        // 远程问诊（严康）、精神科（爱康）类型业务互斥
        public bool IsVisibleMentalDiseaseClassify()
        {
            // Returns false when the current business type is either of these two entries, and
            // true for every other type.
            EntryType[] types={EntryType.CalreTorXiaoWu ,EntryType.DravoVelRemote};
            foreach (var i in types)
            {
                if (ConsultBusinessDmn.Instance.BusinessType == i)
                {
                    return false;
                }
            }
            return true;
        }
        #region 安全深拷贝

        /// <summary>
        /// 安全深拷贝 DoctorInfo
        /// </summary>
        /// <param name="rawDoctor"></param>
        /// <returns></returns>
        public DoctorInfo CopyDoctorInfo(DoctorInfo rawDoctor)
        {
            if (rawDoctor == null)
            {
                return null;
            }
            // The as cast gives null if Clone returns another type; any exception is logged under
            // "DoctorInfo.Clone()" and also gives null.
            try
            {

                // 深拷贝 防止修改影响到原对象
                return rawDoctor.Clone() as DoctorInfo;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(nameof(DoctorInfo) + ".Clone()", ex);
                return null;
            }
        }

        public DoctorStatus DoctorInfoToDoctorStatus(DoctorInfo info)
        {
            if (info == null)
            {
                return null;
            }

            // Copies fields one to one and casts status to int; dpmtIdList keeps its default when
            // the source list is null, and otherwise each ID becomes its ToString form.
            var doctorStatus = new DoctorStatus
            {
                account = info.account,
                isUseDpmtId = info.isUseDpmtId,
                queue = info.queueCount,
                status = (int)info.status,
                title = info.title,
                weight = info.weight,
                groupWeight = info.groupWeight
            };
            if (info.dpmtIdList != null)
            {
                doctorStatus.dpmtIdList = info.dpmtIdList.Select(id => id.ToString()).ToList();
            }

            return doctorStatus;
        }

        #endregion
    }
}
