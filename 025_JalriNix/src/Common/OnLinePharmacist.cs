/*
 * Fetches pharmacist status lists from a remote trade service and keeps the latest results in
 * instance fields, which the read-only properties return as live list references.
 * GetChainAndWWZPharmacistStatus is the combined entry point. It calls GetWWZPharmacist, which
 * loads the pharmacist config into StoreInfoDmn when it has not been loaded yet and then fetches
 * the WWZ list only when StoreInfoDmn.Instance.IsShowChainPharmacis is set. It then calls
 * GetChainPharmacistStatus and merges both lists into allPharmacistStatus. A shared instance is
 * offered through Instance, but the constructor is public, so separate instances with their own
 * lists can also exist.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DradaRio.Store;
using LORVETRO.Trade.Interface;
using LORVETRO.APP.IocFactory;
using SyreTia.Log;

namespace JalriNix.Common
{
    // 本类的 Result、TokenIdParam 为 APPM 服务的实体，APPMWebService 为 DradaRio 的服务（不是 JalriNix 的同名类）
    using DradaRio.Service;
    using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
    using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;

    public class OnLinePharmacist
    {
        private static OnLinePharmacist instance = null;
        private static readonly object SyncRoot = new Object();

        /// <summary>
        /// 获取当前对象实例
        /// </summary>
        /// <returns>OnLinePharmacist对象</returns>
        public static OnLinePharmacist Instance
        {
            get
            {
                //需要的时候再new,而不是在一开始就在那儿new
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        // Runs under the lock after the null check, so the first caller creates
                        // the shared instance and every later caller gets that same object.
                        Interlocked.CompareExchange(ref instance, new OnLinePharmacist(), null);
                    }
                }

                return instance;
            }
        }

        public OnLinePharmacist()
        { 
        }

        /// <summary>
        /// 获取问问诊当前工作人员列表
        /// </summary>
        public List<DoctorStatus> WWZPharmacistStatus
        {
            get
            {
                return _WWZPharmacistStatus;
            }
        }
        /// <summary>
        /// 获取连锁门店的药师列表
        /// </summary>
        public List<DoctorStatus> ChainPharmacistStatus
        {
            get
            {
                return chainPharmacistStatus;
            }
        }

        /// <summary>
        /// 获取所有药师列表
        /// </summary>
        public List<DoctorStatus> AllPharmacistStatus
        {
            get
            {
                return allPharmacistStatus;
            }
        }
        /// <summary>
        /// 获取问问诊协作医生列表，返回是否成功
        /// </summary>
        public bool GetWWZPharmacist(int? presType)
        {
            bool isSucc = false;
            //获取是否有获取过门店配置
            if (!StoreInfoDmn.Instance.IsGetChainPharmacistConfig)
            {
                // GetWWZPharmacistConfig sets the flag to true only on resultCode 0, so a failed
                // config fetch is tried again on the next call; its return code is ignored here.
                GetWWZPharmacistConfig();
            }
            // When this is false, no status call is made, the method returns false and
            // _WWZPharmacistStatus keeps whatever list it held before.
            if (StoreInfoDmn.Instance.IsShowChainPharmacis)
            {
                List<DoctorStatus> tmpDoctorStatuses = null;
                // On a non-zero code the old list is kept. On code 0 the field takes rsp.result as
                // is, which may be null.
                int retcode = GetWWZPharmacistStatus(presType, ref tmpDoctorStatuses);
                if (retcode != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("RecipeCheckPageVM 获取连锁药师状态列表失败 1 ,{0}", retcode));
                }
                else
                {
                    _WWZPharmacistStatus = tmpDoctorStatuses;
                    isSucc = true;
                }
            }
            
            return isSucc;
        }
        /// <summary>
        /// 获取问问诊配置
        /// </summary>
        private int GetWWZPharmacistConfig()
        {
            // Cleared before the call so that any failure path (-2, -1 or a non-zero resultCode)
            // leaves the flag false and the configs null.
            StoreInfoDmn.Instance.IsGetChainPharmacistConfig = false;
            StoreInfoDmn.Instance.PharmacistConfigs = null;
            ITradeInterface interact = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            TokenIdParam req = new TokenIdParam();
            // rsp is passed by ref, so ExcTrade may replace it and it is null-checked afterwards.
            // If the "as" cast above yields null, the call throws inside the try and the method
            // returns -1.
            Result<List<PharmacistConfigRsp>> rsp = new Result<List<PharmacistConfigRsp>>();
            try
            {
                interact.ExcTrade<TokenIdParam, Result<List<PharmacistConfigRsp>>>("APPMWebService", "GetPharmacistConfig", req, ref rsp);
                if (rsp != null)
                {
                    if (rsp.resultCode == 0)
                    {
                        StoreInfoDmn.Instance.IsGetChainPharmacistConfig = true;
                        StoreInfoDmn.Instance.PharmacistConfigs = rsp.result;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("OnLinePharmacist GetWWZPharmacistConfig 获取连锁医生失status败 rsp.returnCode={0}", rsp.resultCode));
                    }
                    // Return codes are the service resultCode when a response arrives, -2 when rsp
                    // is null and -1 on any exception.
                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("OnLinePharmacist GetWWZPharmacistConfig 获取连锁医生status失败 rsp==null");
                    return -2;
                }
            }
            catch (Exception exp)
            {
                PelveNo.Instance.WriteLog("OnLinePharmacist GetWWZPharmacistConfig 获取连锁医生status失败", exp as Exception);
                return -1;
            }
        }

        /// <summary>
        /// 获取问问诊协作医生状态列表
        /// </summary>
        /// <param name="presType">null 所有化方，0:西药，1：中成药，2：中药饮片</param>
        int GetWWZPharmacistStatus(int? presType, ref List<DoctorStatus> doctorStatuses)
        {
            ITradeInterface interact = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            GetWWZPharmacistStatusParam req = new GetWWZPharmacistStatusParam();
            req.zycf = presType;
            Result<List<DoctorStatus>> rsp = new Result<List<DoctorStatus>>();
            try
            {
                interact.ExcTrade<GetWWZPharmacistStatusParam, Result<List<DoctorStatus>>>("APPMWebService", "GetWWZPharmacistStatus", req, ref rsp);
                if (rsp != null)
                {
                    if (rsp.resultCode == 0)
                    {
                        doctorStatuses = rsp.result;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("RecipeCheckPageVM GetWWZPharmacistStatus 获取连锁医生失status败 rsp.returnCode={0}", rsp.resultCode));
                    }
                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("RecipeCheckPageVM GetWWZPharmacistStatus 获取连锁医生status失败 rsp==null");
                    return -2;
                }
            }
            catch (Exception exp)
            {
                PelveNo.Instance.WriteLog("RecipeCheckPageVM GetWWZPharmacistStatus 获取连锁医生status失败", exp as Exception);
                return -1;
            }
        }

        /// <summary>
        /// Both per-source lists start null and are replaced, not filled in place, by their fetch
        /// methods.
        /// </summary>
        List<DoctorStatus> _WWZPharmacistStatus = null;

        List<DoctorStatus> chainPharmacistStatus = null;

        /// <summary>
        /// The only list created here. It is cleared and refilled in place, so a reference taken
        /// earlier from AllPharmacistStatus sees each rebuild.
        /// </summary>
        List<DoctorStatus> allPharmacistStatus = new List<DoctorStatus>();

        /// <summary>
        /// 获取连锁门店的药师列表
        /// </summary>
        public bool GetChainPharmacistStatus(LORVETRO.Trade.APPMWebService.Entries.RequestEntry.getAllDoctorStatusReq  req)
        {
            int retcode = -1;
            // chainPharmacistStatus is passed by ref, so the DradaRio APPMWebService call writes
            // this field directly. Only code 0 counts as success.
            retcode = APPMWebService.Instance.GetOnlineDoctorInfo(req, ref chainPharmacistStatus);
            if (retcode == 0)
                return true;
            return false;
        }

        /// <summary>
        /// 获取所有药师列表
        /// </summary>
        /// <param name="presType">处方类型：null 所有化方，0:西药，1：中成药，2：中药饮片，3：全中药处方<结合医生的诊所列出可以审方的药师></param>
        /// <returns>返回所有药师</returns>
        public int  GetChainAndWWZPharmacistStatus(int? presType)
        {
            // Cleared first so that the result reflects only this call; if both fetches fail, the
            // list ends up empty.
            allPharmacistStatus.Clear();
            int rect = -1;
            List<DoctorStatus> freedDoctorStatuses = new List<DoctorStatus>();
            List<DoctorStatus> busyDoctorStatuses = new List<DoctorStatus>();
            bool isSucc = GetWWZPharmacist(presType);
            if (isSucc)
            {
                if (WWZPharmacistStatus != null)
                {
                    // Only status 0 and status 1 entries are kept; entries with any other status
                    // do not appear in the combined list.
                    freedDoctorStatuses.AddRange(WWZPharmacistStatus.FindAll(p => p.status == 0));//可以接单的医生
                    busyDoctorStatuses.AddRange(WWZPharmacistStatus.FindAll(p => p.status == 1));//其他狀態的医生
                }
            }

            bool isSucc1 = GetChainPharmacistStatus(new getAllDoctorStatusReq() { type = 0, zycf = presType});
            if (isSucc1)
            {
                if (ChainPharmacistStatus != null)
                {
                    List<DoctorStatus> temp=null;
                    temp = ChainPharmacistStatus.FindAll(p => p.status == 0);
                    if (temp != null) freedDoctorStatuses.AddRange(temp);
                    temp = ChainPharmacistStatus.FindAll(p => p.status == 1);
                    if (temp != null) busyDoctorStatuses.AddRange(temp);
                }
            }
            // Free entries come first, then busy ones, and within each group WWZ entries come
            // before chain entries. For example, WWZ [A(0), B(1)] and chain [C(0), D(2)] give [A,
            // C, B], and D is dropped.
            allPharmacistStatus.AddRange(freedDoctorStatuses);
            allPharmacistStatus.AddRange(busyDoctorStatuses);

            // The result is 0 when both fetches succeed, 2 when only the chain fetch succeeds, 1
            // when only the WWZ fetch succeeds and -1 when neither does. The WWZ fetch also counts
            // as failed when IsShowChainPharmacis is off.
            if (isSucc)
                rect = 1;
            if (isSucc1)
                rect = 2;
            if (isSucc && isSucc1)
                rect = 0;
            return rect;

        }
    }

}
