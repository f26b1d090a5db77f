/*
 * Holds the per-store settings and state that decide how prescription and drug-purchase flows
 * behave, exposed through one lazily created shared instance. Raw integer and string settings are
 * stored in fields and turned into boolean decisions by read-only properties, some of which also
 * ask a remote service for the current time. Server time can be fetched directly, with retries, or
 * through a millisecond cache that extrapolates from the last successful fetch. ERP store-cost and
 * monthly-bill queries write their results into the shared instance and into a StoreERPInfo
 * object. Clear resets only the support-configuration list and the region list; the Instance
 * getter is the only code here that takes a lock.
 */
using SyreTia.DataDefine;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.CacheManager;
using DradaRio.SysPara;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.ERP.Entries.RequestEntry;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using LORVETRO.Trade.GetRemoteServerTime.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.WeChatSer.Entries.RequestEntry;
using System;
using System.Collections.Generic;
using LORVETRO.APP.IocFactory;
using System.Text;

namespace DradaRio.Store
{
    /// <summary>
    /// Implements IFTClear so the cache manager that receives the instance can reset part of its
    /// state through Clear.
    /// </summary>
    public class StoreInfoDmn : IFTClear
    {
        /// <summary>
        /// Created on first access to Instance and never replaced after that.
        /// </summary>
        private static StoreInfoDmn instance = null;

        private static object SyncRoot = new object();

        /// <summary>
        /// 单例
        /// </summary>
        public static StoreInfoDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        // The lock already makes creation happen once; CompareExchange only stores
                        // the new object while the field is still null.
                        System.Threading.Interlocked.CompareExchange<StoreInfoDmn>(ref instance, new StoreInfoDmn(), null);
                        // Runs once, right after creation, so the cache manager holds the same
                        // object that every later Instance call returns.
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Local clock reading taken right after the last successful remote time fetch; it is
        /// DateTime.MinValue until the first success, which makes the first cache lookup fetch
        /// remotely.
        /// </summary>
        private DateTime lastLocalTimeThatGetRemoteSuccess;
        /// <summary>
        /// Server time returned by that same fetch; GetCacheRemoteTime adds the local time elapsed
        /// since then to extrapolate the current server time.
        /// </summary>
        private DateTime lastRemoteTime;

        /// <summary>
        /// 是否在异常池
        /// </summary>
        private int abnormalPoolConfigValue = 0;
        /// <summary>
        /// Starts at 1, so IsConsultTimeLimit is false until this is set to 0.
        /// </summary>
        private int timeLimitConfigValue  = 1;
        /// <summary>
        /// Starts at 1, so IsVIPConsultMode is false until this is set to 0.
        /// </summary>
        private int vipConfigValue = 1;

        /// <summary>
        /// 联锁/LAL医生配置参数
        /// 联锁
        /// </summary>
        private int useChainDoctorConfigValue = 0;

        /// <summary>
        /// Public and also reachable through TheTimeQuantums, so outside code can change or replace
        /// the windows that isInLimitTime checks.
        /// </summary>
        public List<TimeQuantum> theTimeQuantums;

        /// <summary>
        /// 构造
        /// </summary>
        StoreInfoDmn()
        {
            // Two default windows, 20:30:00–23:59:59 and 00:00:00–08:00:00. The date is taken from
            // construction time, but isInLimitTime reads only the hour, minute and second.
            theTimeQuantums = new List<TimeQuantum>();
            TimeQuantum aTimeQuantum_1 = new TimeQuantum
            {
                begin = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 20, 30, 0),
                end =   new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,23,59,59),
            };
            TimeQuantum aTimeQuantum_2 = new TimeQuantum
            {
                begin = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0),
                end = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 8, 0, 0),
            };
            theTimeQuantums.Add(aTimeQuantum_1);
            theTimeQuantums.Add(aTimeQuantum_2);
        }

        /// <summary>
        /// 判断当前是否处于处方购药时间段
        /// 疗效使用的是服务器时间,要是时间段内,才能继续提交处方.
        /// </summary>
        /// <returns></returns>
        public bool isInLimitTime()
        {
            // Starts from the local clock; GetRemoteTime changes it only on success, so a failed
            // fetch silently falls back to local time.
            DateTime serverTime = DateTime.Now;
            GetRemoteTime(ref serverTime);
            foreach (TimeQuantum aTimeQuantum in theTimeQuantums)
            {
                // Each window is moved onto the server date and both ends are inclusive. For
                // example, 21:00 is inside the first window and returns true, while 12:00 matches
                // neither window and returns false. An empty list always returns false.
                DateTime begin = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, aTimeQuantum.begin.Hour, aTimeQuantum.begin.Minute, aTimeQuantum.begin.Second);
                DateTime end = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, aTimeQuantum.end.Hour, aTimeQuantum.end.Minute, aTimeQuantum.end.Second);
                if (serverTime >= begin && serverTime <= end)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获得服务器时间 2017年11月20日22:49:55 修改为从新添的服务地址获得时间
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public bool GetRemoteTime(ref DateTime dateTime)
        {
            try
            {
                // Any failure here, including a missing service or a failed cast that leaves a
                // null reference, is caught below and reported as false.
                ITradeInterface aTradeInterface = BuildFactory.Instance.GetInstance("TradeModule", "tradeService", false) as ITradeInterface;
                GetRemoteServerTimeRsp rsp = new GetRemoteServerTimeRsp();
                var serviceResult = aTradeInterface
                    .ExcTrade<GetRemoteServerTimeRsp>("GetRemoteServerTimeService", BLLConstants.TIMECALIBRATION, null, ref rsp);
                if (serviceResult == (int)TradeServiceErrorEnum.SUCCESS
                && rsp != null)
                {
                    // timeStamp is read as seconds after 1970-01-01 00:00:00. For example, a
                    // timeStamp of 0 gives 1970-01-01 00:00:00 before the next line adds its
                    // offset.
                    dateTime =  DateTime.Parse("1970-01-01 00:00:00").AddSeconds(rsp.timeStamp);
                    // Adds a fixed 28800 seconds (8 hours), so a timeStamp of 0 finally becomes
                    // 1970-01-01 08:00:00.
                    dateTime = dateTime.AddSeconds(28800);
                    return true;
                }
                else
                {
                    // On any failure dateTime keeps the value the caller passed in.
                    return false;
                }
              
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 获得服务器时间
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="times">失败重试时间</param>
        /// <returns></returns>
        public bool GetRemoteTime(ref DateTime dateTime, int times)
        {
            bool result = false;
            // Zero or negative counts still make one attempt.
            if (times <= 0)
            {
                times = 1;
            }
            for (int i = 0; i < times; i++)
            {
                result = GetRemoteTime(ref dateTime);
                if (result)
                {
                    break;
                }
                else
                {
                    // Waits one second after every failed attempt, including the last one. So
                    // times = 3 with all attempts failing blocks for about 3 seconds plus the call
                    // time.
                    System.Threading.Thread.Sleep(1000);
                }
            }
            return result;
        }

        /// <summary>
        /// 判断时间缓存
        /// </summary>
        /// <param name="remoteTime"> </param>
        /// <param name="times"></param>
        /// <param name="cacheUnenableTime">缓存失效时间(单位: ms)</param>
        /// <returns></returns>
        public bool GetCacheRemoteTime(ref DateTime remoteTime, int times, int cacheUnenableTime)
        {
            DateTime localDateNow = DateTime.Now;
            // Elapsed local time since the last successful fetch; it is very large before the
            // first success because the reference value is DateTime.MinValue.
            TimeSpan spanLocalTime = localDateNow.Subtract(lastLocalTimeThatGetRemoteSuccess);
            //如果上一次获得远程成功的时间在当前时间之前并且小于等于cacheUnenableTime则判定是当前时间缓存为有效
            if (lastLocalTimeThatGetRemoteSuccess < localDateNow && spanLocalTime.TotalMilliseconds <= cacheUnenableTime) 
            {
                // Example: a fetch returned 10:00:00 and 1500 ms have passed locally; with
                // cacheUnenableTime = 2000 the result is 10:00:01.5 and no remote call is made.
                remoteTime = lastRemoteTime.Add(spanLocalTime);
                return true;
            }
            else
            {
                var result = GetRemoteTime(ref remoteTime, times);
                if (result)
                { 
                    // Only a successful fetch refreshes the cache, so a failure leaves the earlier
                    // pair unchanged.
                    lastRemoteTime = remoteTime;
                    // Taken after the fetch returns, so the time the call itself took is not added
                    // to later extrapolations.
                    lastLocalTimeThatGetRemoteSuccess = DateTime.Now;
                }
                return result;
            }
        }

        public int TimeLimitConfigValue
        {
            get
            {
                return timeLimitConfigValue;
            }
            set
            {
                timeLimitConfigValue = value;
            }
        }
        /// <summary>
        /// 会员购药配置项
        /// 0 允许
        /// 1 不允许
        /// </summary>
        public int VipConfigValue
        {
            get
            {
                return vipConfigValue;
            }
            set
            {
                vipConfigValue = value;
            }
        }
        /// <summary>
        /// 是否在异常池
        /// 0 不在
        /// 1 在
        /// </summary>
        public int AbnormalPoolConfigValue
        {
            get
            {
                return abnormalPoolConfigValue;
            }
            set
            {
                abnormalPoolConfigValue = value;
            }
        }

        /// <summary>
        /// 是否使用联锁医生
        /// 1 使用
        /// </summary>
        public int UseChainDoctorConfigValue
        {
            get
            {
                return useChainDoctorConfigValue;
            }
            set
            {
                useChainDoctorConfigValue = value;
            }
        }
        /// <summary>
        /// 处方购药时间段
        /// </summary>
        public List<TimeQuantum> TheTimeQuantums
        {
            get
            {
                return theTimeQuantums;
            }
            set
            {
                theTimeQuantums = value;
            }
        }

        /// <summary>
        /// 是否处于会员模式
        /// 若处于会员模式, 要增加验证会员的过程
        /// </summary>
        public bool IsVIPConsultMode
        {
            get
            {
                // Only the value 0 turns on VIP mode; 1 and any other value turn it off.
                if (VipConfigValue == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 本门店处方购药时间是否受限制
        /// </summary>
        public bool IsConsultTimeLimit
        {
            get
            {
                // Only 0 counts as time-limited; the default 1 does not.
                if (TimeLimitConfigValue == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 是否在异常池
        /// </summary>
        public bool IsInAbnormalPool
        {
            get
            {
                // Only the exact value 1 counts as being in the pool; any other number does not.
                if (AbnormalPoolConfigValue == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 是否为联锁模式
        /// </summary>
        public bool IsOnlyUseChainDoctor
        {
            get
            {
                // The checks go from cheap local flags to the remote time call, so isInLimitTime
                // only hits the network when the three flag checks all pass. The result is true
                // only when the store is not in the pool, TimeLimitConfigValue is not 0,
                // UseChainDoctorConfigValue is 1, and server time falls in a configured window.
                if (IsInAbnormalPool)//门店在异常池不门禁
                {
                    return false;
                }
                if (IsConsultTimeLimit)//处方时间限制
                {
                    return false;
                }
                if (UseChainDoctorConfigValue != 1)//门店配置，是否在异常池使用联锁医生
                {
                    return false;
                }
                if(!isInLimitTime())//处方时间段
                {
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// 销售针剂类型
        /// 0,允许销售、开具
        /// 1,不允许销售、开具
        /// -1,配置加载异常
        /// </summary>
        public int DrugSalesType
        {
            get
            {
                // Read from the system parameter container on every access; nothing is cached
                // here.
                return DradaRio.SysPara.SystemParasContainer.Instance["saleFlag"];
            }
        }

        /// <summary>
        /// -1 is the starting value before any caller assigns a count.
        /// </summary>
        private int consultCount = -1;

        public int ConsultCount
        {
            get
            {
                return this.consultCount;
            }
            set
            {
                this.consultCount = value;
            }
        }

        //
        // 摘要:
        //     是否显示对话框
        //
        // 返回结果:
        //     是否显示对话框
        private int isShowDialog = -1;
        //
        // 摘要:
        //     是否显示对话框
        //
        // 返回结果:
        //     是否显示对话框
        public int IsShowDialog
        {
            get
            {
                return isShowDialog;
            }
            set
            {
                isShowDialog = value;
            }
        }

        /// <summary>
        ///是否显示联锁执业药师
        /// </summary>
        public bool IsShowChainPharmacis
        {
            get
            {
                // Uses the shared singleton's flag rather than this object's, which is the same
                // object whenever the instance was obtained through Instance.
                if (Instance.IsGetChainPharmacistConfig)
                {
                    if (PharmacistConfigs !=null && PharmacistConfigs.Count > 0)
                    {
                        DateTime now = DateTime.Now;
                        // If the remote fetch fails the result is false even though now already
                        // holds the local time.
                        if (GetRemoteTime(ref now))
                        {
                            foreach (PharmacistConfigRsp item in PharmacistConfigs)
                            {
                                // Only entries with status 1 take part; each one gives a window
                                // from startHour to endHour on the server date.
                                if (item.status == 1)
                                {
                                    TimeQuantum aTimeQuantum = new TimeQuantum();
                                    aTimeQuantum.begin =new DateTime(now.Year,now.Month,now.Day).AddHours(item.startHour);
                                    aTimeQuantum.end =  new DateTime(now.Year, now.Month, now.Day).AddHours(item.endHour);
                                    // Both ends are exclusive. For example, with startHour 9 and
                                    // endHour 18, 12:00 returns true, but exactly 09:00:00 or
                                    // 18:00:00 returns false.
                                    if (now > aTimeQuantum.begin && now< aTimeQuantum.end)
                                    {
                                        return true;
                                    }
                                }
                            }
                            // Every path that returns false writes a log line naming which
                            // condition stopped it.
                            PelveNo.Instance.WriteLog("StoreInfoDmn IsShowChainPharmacis 不在限制时间内");
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("StoreInfoDmn IsShowChainPharmacis GetRemoteTime result=false");
                        }
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("StoreInfoDmn IsShowChainPharmacis PharmacistConfigs?.Count={0}", PharmacistConfigs?.Count));
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog(string.Format("StoreInfoDmn IsShowChainPharmacis IsGetChainPharmacistConfig={0}", IsGetChainPharmacistConfig));
                }
                return false;
            }
        }

        private bool isGetChainPharmacistConfig = false;

        public bool IsGetChainPharmacistConfig
        {
            get
            {
                return isGetChainPharmacistConfig;
            }
            set
            {
                isGetChainPharmacistConfig = value;
            }
        }
         
        /// <summary>
        /// 是否打开实名制
        /// </summary>
        private bool isIdentityRecognition;

        /// <summary>
        /// 是否打开实名制
        /// </summary>
        public bool IsIdentityRecognition
        {
            get
            {
                return isIdentityRecognition;
            }
            set
            {
                isIdentityRecognition = value;
            }
        }

        /// <summary>
        /// 执业药师配置列表
        /// </summary>
        private List<PharmacistConfigRsp> pharmacistConfigs;

        /// <summary>
        /// 执业药师配置列表 
        /// </summary>
        public List<PharmacistConfigRsp> PharmacistConfigs
        {
            get
            {
                return pharmacistConfigs;
            }
            set
            {
                pharmacistConfigs = value;
            }
        }

        public StoreERPInfo storeERPInfo = new StoreERPInfo();


        /// <summary>
        /// Set by getMonthlyBill from the response's reason field, and reset to null at the start
        /// of each call.
        /// </summary>
        public string PartFailReason { get; set; } = "";
       
        /// <summary>
        /// Latest store-cost response, filled by GetStoreCostInfo; it stays null until the first
        /// successful call and is not cleared when a later call fails.
        /// </summary>
        public ERPStoreCostRSP ERPStoreCostRSP;
        public DateTime lastGetStoreCostTime;

        public bool isERPOnlyUseChainDoctor
        {
            get
            {
                // True only when a response exists, deviceState is not "2" and oweDoctor is
                // exactly "2"; any other combination, including no response yet, returns false.
                if (ERPStoreCostRSP == null
                 || ERPStoreCostRSP.deviceState=="2"//正常
                 || ERPStoreCostRSP.oweDoctor != "2")//门店欠医生费用
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public int GetStoreCostTimeInterval
        {
            get
            {
                // Read from the configuration file on every access, with a default of 1.
                int timeInterval = ConfigSetting.GetIntValueOrDefault("\\Config\\Data\\Config.xml", "GetStoreCostTimeInterval", 1);
                // Values below 1, such as 0 or -5, are raised to 1, so the interval is never less
                // than 1.
                if (timeInterval>=1)
                {
                    return timeInterval;
                }
                return 1;
            }
        }

        public string deviceCreateTime { get; set; }

        public string GetDeviceStatusFailReason(params string[] texts)
        {
            return new StringBuilder().ToString();
        }


        /// <summary>
        /// 获取门店开放费用
        /// </summary>
        public int GetStoreCostInfo()
        {
            // Return codes: 0 success, -1 exception, -2 the trade call failed, -3 a non-zero
            // return code or a null response (because null != 0), -4 no data in the response.
            try
            {
                ITradeInterface aTradeInterface = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                ERPRequestBase storeRequest = new ERPRequestBase();
                ERPResult<ERPStoreCostRSP> rsp = new ERPResult<ERPStoreCostRSP>();
                var serviceResult = aTradeInterface.ExcTrade<ERPRequestBase, ERPResult<ERPStoreCostRSP>>(TMS4_0ServiceDefine.ERPSERVICE, BLLConstants.ERP_GETSTORECOST, storeRequest, ref rsp);
                if (serviceResult != (int)TradeServiceErrorEnum.SUCCESS)
                {
                    PelveNo.Instance.WriteLog(string.Format("ERP2 StoreInfoDmn GetStoreCostInfo serviceResult=={0}", serviceResult));
                    return -2;
                }
                if (rsp?.returnCode != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("ERP2 StoreInfoDmn GetStoreCostInfo rsp?.returnCode=={0}", rsp?.returnCode));
                    return -3;
                }
                if (rsp?.data == null)
                {
                    PelveNo.Instance.WriteLog("ERP2 StoreInfoDmn GetStoreCostInfo rsp.data==null");
                    return -4;
                }
                // The results are written to the shared singleton, not to this, and the fetch time
                // is recorded so callers can compare it with GetStoreCostTimeInterval.
                StoreInfoDmn.Instance.ERPStoreCostRSP = rsp.data;
                StoreInfoDmn.Instance.lastGetStoreCostTime = DateTime.Now;
                PelveNo.Instance.WriteLog("ERP2 StoreInfoDmn GetStoreCostInfo rsp.data.monthlyType==" + rsp.data.monthlyType);
                // Copies the monthly type into storeERPInfo, so a successful cost query also
                // overwrites the value that getMonthlyBill sets.
                StoreInfoDmn.Instance.storeERPInfo.MonthlyType = rsp.data.monthlyType;
                return 0;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ERP2 StoreInfoDmn GetStoreCostInfo ",ex);
                return -1;
            }

        }

        /// <summary>
        /// 获取当前门店的月结，赊销配置
        /// </summary>
        public bool getMonthlyBill()
        {
            try
            {
                // These three are reset before the call, so a failure leaves MonthlyType null
                // instead of its default "3", and PartFailReason null.
                Instance.storeERPInfo.MonthlyType = null;
                Instance.PartFailReason = null;
                Instance.storeERPInfo.IsGetMonthlyBillSuccess = false;
                ITradeInterface aTradeInterface = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                ERPRequestBase params_ = new ERPRequestBase();
                ERPResult<ERPMonthlyBillRSP> rsp = new ERPResult<ERPMonthlyBillRSP>();
                int serviceResult = aTradeInterface.ExcTrade<ERPRequestBase, ERPResult<ERPMonthlyBillRSP>>(TMS4_0ServiceDefine.ERPSERVICE, BLLConstants.ERP_GETMONTHLYBILL, params_, ref rsp);
                if (serviceResult != (int)TradeServiceErrorEnum.SUCCESS)
                {
                    PelveNo.Instance.WriteLog("getMonthlyBill rtv != 0");
                    return false;
                }

                // Set as soon as the trade call itself succeeds, even if the return code or data
                // checked below turns out to be bad.
                Instance.storeERPInfo.IsGetMonthlyBillSuccess = true;
                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog("getMonthlyBill rsp == null");
                    return false;
                }

                Instance.PartFailReason = rsp.data?.reason;
                Instance.storeERPInfo.MonthlyType = rsp.data?.monthlyType;
                // A monthlyType of "-1" is accepted before returnCode is checked, so it returns
                // true even when returnCode is non-zero.
                if (rsp.data?.monthlyType == "-1")
                {
                    return true;
                } else if (rsp.returnCode != 0)
                { 
                    PelveNo.Instance.WriteLog(string.Format("getMonthlyBill ,returnCode={0} ", rsp.returnCode));
                    return false;
                }

                // Missing data or an empty monthlyType is stored as "-1" and counted as success,
                // which leaves the owe fields from any earlier call in place.
                if (rsp.data == null || string.IsNullOrEmpty(rsp.data.monthlyType))
                {
                    Instance.storeERPInfo.MonthlyType = "-1";
                    return true;
                }
                ERPMonthlyBillRSP data = rsp.data;
                Instance.storeERPInfo.owePrompt = data.owePrompt;
                Instance.storeERPInfo.oweUse = data.oweUse;
                // TryParse puts 0 into num when it fails. For example, " 12.5 " gives 12.5 after
                // Trim, while "abc" or a null amount gives 0.
                double num = 0.0;
                if (data.oweAmount != null)
                {
                    double.TryParse(data.oweAmount.Trim(), out num);
                }

                Instance.storeERPInfo.OweAmount = num;
                Instance.storeERPInfo.PromptInfo = data.promptInfo;
                return true;

            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("getMonthlyBill ", ex);
                return false;
            }
        }

        public void GetRemoteStoreERPConfig()
        {
            // Makes up to three attempts and stores each result in IsGetMonthlyBillDataSuccess. It
            // sleeps one second after every failed attempt, including the third, and the method
            // gives no result back, so callers read the flag.
            for (int i = 0; i < 3; i++)
            {
                Instance.storeERPInfo.IsGetMonthlyBillDataSuccess = getMonthlyBill();
                if (Instance.storeERPInfo.IsGetMonthlyBillDataSuccess)
                {
                    break;
                }

                System.Threading.Thread.Sleep(1000);
            }
        }
        public int RealNameRegisterType
        {
            get
            {
                // Read from the system parameter container on every access.
                return DradaRio.SysPara.SystemParasContainer.Instance["kDisableIdentity"];
            }

        }

        public bool IsRealNameRegister()
        {
            // Only the values 1 and 3 count as real-name registration; this reads the parameter
            // twice when the first comparison fails.
            if (RealNameRegisterType == 1 || RealNameRegisterType == 3)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string HospitalQualificationUrl { get; set; }

        public string mentalDiseaseClassifyID { get; set; }

        public int psychiatry { get; set; }

        /// <summary>
        /// 门店是否配置精神药或麻醉药
        /// </summary>
        public bool IsOpenPsychiatry(int iPsychiatry)
        {
            // Decides from the argument alone; the psychiatry property is not read here.
            if (iPsychiatry == 1)
            {
                return true;
            }
            else { 
            return false; }
        }

        /// <summary>
        /// 是否通用药
        /// </summary>
        public bool IsUseCommonDrugs
        {
            get
            {
                bool isUseCommonDrugs = false;
                if (SupportCfgList!=null && SupportCfgList.Count > 0)
                {
                    // The entry must match "UseCommonDrugs" exactly, including letter case. An
                    // empty list gives false.
                    if (SupportCfgList.Contains("UseCommonDrugs"))
                    {
                        isUseCommonDrugs = true;
                    }
                }
                return isUseCommonDrugs;
            }
        }


        /// <summary>
        /// 联锁ChainId
        /// </summary>
        long m_virtChainId;

        /// <summary>
        /// 联锁ChainId
        /// </summary>
        public long VirtChainId
        {
            get
            {
                return m_virtChainId;
            }
            set
            {
                m_virtChainId = value;
            }
        }

        public bool IsUseMedicalInsuranceCommonDrugs
        {
            get
            {
                bool isUseCommonDrugs = false;
                if (SupportCfgList != null && SupportCfgList.Count > 0)
                {
                    // The entry must match "UseMedicalInsuranceDrugs" exactly, including letter
                    // case. An empty list gives false.
                    if (SupportCfgList.Contains("UseMedicalInsuranceDrugs"))
                    {
                        isUseCommonDrugs = true;
                    }
                }
                return isUseCommonDrugs;
            }
        }
        /// <summary>
        /// 医保药联锁ChainId
        /// </summary>
        long m_virtualMedicalInsuranceChainId;

        /// <summary>
        /// 医保药联锁ChainId
        /// </summary>
        public long virtualMedicalInsuranceChainId
        {
            get
            {
                return m_virtualMedicalInsuranceChainId;
            }
            set
            {
                m_virtualMedicalInsuranceChainId = value;
            }
        }

        /// <summary>
        /// Filled by outside code and emptied by AnyRedrectModeClear; the list object itself is
        /// never replaced, so references held elsewhere see it empty after a clear.
        /// </summary>
        public List<string> SupportCfgList = new List<string>();

        /// <summary>
        /// 而当前门店的storeID
        /// </summary>
        public string StoreId
        {
            get
            {
                // Read from the request cache on every access, so this object keeps no copy of the
                // id.
                return LORVETRO.Trade.RequestCachData.Instance.storeID;
            }
        }

        /// <summary>
        /// 区域管理配置
        /// </summary>
        public List<string> RegionId { get; set; }

        /// <summary>
        /// Called through IFTClear. Only the support list and region list are reset; time windows,
        /// config flags, ERP data and cached times keep their values.
        /// </summary>
        public void Clear()
        {
            AnyRedrectModeClear();
        }
        public void AnyRedrectModeClear()
        {
            SupportCfgList.Clear();
            // RegionId gets a new empty list rather than being cleared in place, so older
            // references keep the previous entries.
            RegionId = new List<string>();

        }
    }
    /// <summary>
    /// isInLimitTime reads only the time of day from begin and end, so the date stored in them has
    /// no effect there.
    /// </summary>
    public class TimeQuantum
    {
        public DateTime begin;
        public DateTime end;
    }
    public class StoreERPInfo
    {
        /// <summary>
        /// Defaults to "2", so OweUse starts out true until getMonthlyBill copies a value from the
        /// ERP response.
        /// </summary>
        public string oweUse = "2"; //1,2 是否可以赊销
        /// <summary>
        /// Defaults to "1", so IsOwePrompt starts out false.
        /// </summary>
        public string owePrompt = "1"; //1,2 赊销库存是否提示

        private double oweAmount = 0.0;

        //s是否可以赊销
        public bool OweUse
        {
            get
            {
                // Only the exact string "2" gives true; null or any other text gives false.
                if (oweUse == "2")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public double OweAmount
        {
            get
            {
                return oweAmount;
            }
            set
            {
                oweAmount = value;
            }
        }

        /// <summary>
        /// 库存是否可以展示
        /// </summary>
        public bool IsOwePrompt
        {
            get
            {
                // Only the exact string "2" gives true; null or any other text gives false.
                if (owePrompt == "2")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 月结门店类型 1:欠费 2:月结按月 默认为3:正常
        /// </summary>
        private string monthlyType = "3";

        /// <summary>
        /// 月结门店类型 1:欠费 2:月结按月 默认为3:正常
        /// </summary>
        public string MonthlyType
        {
            get
            {
                return monthlyType;
            }
            set
            {
                 monthlyType = value;
            }
        }
        public bool IsNeedCallErp
        {
            get
            {
                // Always the opposite of IsPayByMonth.
                if (IsPayByMonth)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// 欠费 月结
        /// </summary>
        public bool IsPayByMonth
        {
            get
            {
                // "1" and "2" give false; every other value, including "3", "-1" and the null left
                // by a failed getMonthlyBill, gives true.
                if (monthlyType == "1" || monthlyType == "2")
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        private string promptInfo = "";

        /// <summary>
        /// 提示信息
        /// </summary>
        public string PromptInfo
        {
            get
            {
                return promptInfo;
            }
            set
            {
                promptInfo = value;
            }
        }

        //获取(月结,欠费)信息是否成功 主要是网络异常
        private  bool isGetMonthlyBillSuccess = false;

        //获取(月结,欠费)信息是否成功 主要是网络异常
        public bool IsGetMonthlyBillSuccess
        {
            get
            {
                return isGetMonthlyBillSuccess;
            }
            set
            {
                isGetMonthlyBillSuccess = value;
            }
        }


        //获取(月结,欠费)信息是否成功 主要是网络异常
        private bool isGetMonthlyBillDataSuccess = false;

        //获取(月结,欠费)信息是否成功 主要是网络异常
        public bool IsGetMonthlyBillDataSuccess
        {
            get
            {
                return isGetMonthlyBillDataSuccess;
            }
            set
            {
                isGetMonthlyBillDataSuccess = value;
            }
        }
    }
} 
