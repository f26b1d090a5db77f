/*
 * Wraps a remote service reached through a trade interface taken from an IoC factory. Each method
 * builds a request object, calls ExcTrade with a service name and command string, copies the
 * Result payload into a ref parameter and returns an int status. Several doctor lookups run in two
 * stages: they fetch DoctorStatus lists first, then fetch details for those accounts in pages of
 * 99 or 50 and append each page to one list. Configuration calls write into the shared
 * RequestCachData and SystemParasContainer singletons. A response's resultCode is returned as is,
 * while local negative codes mark a null response or an exception, and those values differ between
 * methods.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using DradaRio;
using DradaRio.SysPara;
using System;
using System.Collections.Generic;
using LORVETRO.Trade;
using System.Linq;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using System.Linq.Expressions;
using System.Runtime.Serialization.Formatters.Binary;
using LORVETRO.Trade.Interface;
using System.Windows;

namespace DradaRio.Service
{
    /// <summary>
    /// One shared instance is reached through Instance; the class holds no other fields, so methods
    /// work only on their arguments and on the other singletons they read or write.
    /// </summary>
    public class APPMWebService
    {
        #region 单例
        /// <summary>
        /// Lock object guarding the first creation of instance.
        /// </summary>
        private static object SyncRoot = new object();
        private static APPMWebService instance;
        public static APPMWebService Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check, inside
                // the lock, stops two threads that both saw null from each creating an object.
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                            instance = new APPMWebService();
                    }
                }
                return APPMWebService.instance;
            }
        }
        /// <summary>
        /// Private so that Instance is the only way to obtain the object.
        /// </summary>
        private APPMWebService()
        {


        }

        #endregion



        //获取在线医生信息
        public int GetOnlineDoctorInfo(getAllDoctorStatusReq req, ref List<DoctorStatus> doctorStatuses)
        {
            // Supplies an empty list so a caller passing null gets a usable list back;
            // GetOnlineDoctorStatus only overwrites it when the server sends a non-null result.
            if (doctorStatuses == null)
            {
                doctorStatuses = new List<DoctorStatus>();
            }
            // The code from GetOnlineDoctorStatus passes through unchanged, so -10002 and -10001
            // mean a null response and an exception here.
            var result = GetOnlineDoctorStatus(req, ref doctorStatuses);

            return result;
        }

        /// <summary>
        /// Fetches every DoctorStatus for the given type, then requests details for their accounts
        /// page by page and copies each status's ybHospitalId onto the matching DoctorInfo before
        /// adding it. Entries are appended, so anything already in doctors stays.
        /// </summary>
        public int searchDoctorWithServiceArea(int type, ref List<DoctorInfo> doctors)
        {
            if (doctors == null)
            {
                doctors = new List<DoctorInfo>();
            }
            List<DoctorStatus> accounts = new List<DoctorStatus>();
            int ret = GetAllDoctorStatus(type, ref accounts);
            // A non-zero code from the status call ends the search before any detail request, and
            // doctors keeps whatever it held.
            if (ret != 0)
            {
                PelveNo.Instance.WriteLog(string.Format("APPMWebService searchDoctorWithServiceArea getAccountsResult={0}", ret));
                return ret;
            }
            Dictionary<string, DoctorStatus> accountToDoctorStatus = new Dictionary<string, DoctorStatus>();
            foreach (DoctorStatus status in accounts)
            {
                // Dictionary.Add throws on a duplicate or null account; nothing in this method
                // catches that, so the exception reaches the caller.
                accountToDoctorStatus.Add(status.account, status);
            }
            int pagesize = 99;
            // Ceiling division: 250 accounts give 250 / 99 = 2 with remainder 52, so 3 pages of
            // 99, 99 and 52; 198 accounts give exactly 2 pages; 0 accounts give 0 pages and no
            // detail request.
            int pagecount = accounts.Count % pagesize == 0 ? accounts.Count / pagesize : accounts.Count / pagesize + 1;
            var accountList = accounts.Select((DoctorStatus status) =>
            {
                return status.account;
            }).ToList();
            for (int i = 0; i < pagecount; i++)
            {
                List<DoctorInfo> tempDoctors = new List<DoctorInfo>();
                //批量获取医生详情
                GetDoctorsDetail(accountList.Skip(i * pagesize).Take(pagesize).ToList(), ref tempDoctors);
                if (tempDoctors != null)
                {
                    foreach (DoctorInfo doctorInfo in tempDoctors)
                    {
                        DoctorStatus status = null;
                        // Details are matched by account rather than by position, so they may come
                        // back in any order or with some accounts missing.
                        if (accountToDoctorStatus.ContainsKey(doctorInfo.account))
                        {
                            status = accountToDoctorStatus[doctorInfo.account];
                        }
                        if (status != null)
                        {
                            doctorInfo.ybHospitalId = status.ybHospitalId;
                        }
                        doctors.Add(doctorInfo);
                    }
                }
            }
            // Partial success counts as success: 0 is returned once any detail was added. -102 is
            // returned only when statuses existed but no detail came back at all; an empty status
            // list also returns 0.
            if (accounts.Count > 0)
            {
                if (doctors.Count > 0)
                {
                    return 0;
                }
                else
                {
                    //线上医生总数大于0，但医生对象集合为空，返回错误代码-102
                    return -102;
                }
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// 获取医生医生账户
        /// type	INT类型	转换成{0:默认，1：患者端，2：医疗终端都显示，3：患者端不显示,4:只有在本终端显示}
        //ybHospitalId	INT类型	医院ID
        //account	string	医生姓名，医生的唯一标识
        //tel	string	联系方式
        //name	string	姓名
        //sex	string	男女
        //state	INT	医生是否工作中（1在职，9离职）
        //seat	INT	是否在席
        //endRestTime	string	休息结束时间
        //protoClient	string	协议
        /// </summary>
        /// <returns></returns>
        public int GetAllDoctorStatus(int type, ref List<DoctorStatus> accounts)
        {
            // The factory result is cast with as; if it is not an ITradeInterface, the ExcTrade
            // call below throws inside the try and is reported as -101.
            var tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            var req = new getAllDoctorStatusReq();
            req.type = type;
            var rsp = new Result<List<DoctorStatus>>();
            try
            {
                // The int returned by ExcTrade is not read; success is judged from rsp alone.
                tradeService.ExcTrade(
                    "APPMWebService",
                    "GetAllDoctorStatus",
                    req,
                    ref rsp);
                if (rsp != null)
                {
                    // A null result leaves the caller's list reference as it was.
                    if (rsp.result != null)
                    {
                        accounts = rsp.result;
                    }

                    // The server's resultCode is returned as is; it may be non-zero even when a
                    // list was copied.
                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("APPMWebService GetDoctorsAccount 获取医生account列表失败rsp == null");
                    // -102 marks a missing response and -101 below marks an exception;
                    // GetOnlineDoctorStatus, GetInsuranceDoctors and GetStoreSupportCfg use -10002
                    // and -10001 for the same cases.
                    return -102;
                }
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog("获取医生Account列表失败", err);
                return -101;
            }
        }
        //获取在线医生
        public int GetOnlineDoctorStatus(getAllDoctorStatusReq req, ref List<DoctorStatus> accounts)
        {
            // Same flow as GetAllDoctorStatus except that the caller builds the request, so any
            // field the command needs must already be set on req.
            var tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            var rsp = new Result<List<DoctorStatus>>();
            try
            {
                tradeService.ExcTrade(
                    "APPMWebService",
                    "GetOnlineDoctorStatus",
                    req,
                    ref rsp);
                if (rsp != null)
                {
                    if (rsp.result != null)
                    {
                        accounts = rsp.result;
                    }


                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("APPMWebService GetOnlineDoctorStatus rsp == null");
                    // -10002 here and -10001 below differ from the -102 and -101 that sibling
                    // methods return for the same conditions.
                    return -10002;
                }
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog("APPMWebService GetOnlineDoctorStatus ", err);
                return -10001;
            }
        }

        /// <summary>
        /// 批量获取医生信息
        /// 输入参数：
        /// accouts(账户列表) 账户列表字段必须填
        /// account string （医生姓名）
        /// 返回值
        /// 错误码  返回错误码含义
        /// doctorInfo1	json	医生1
        /// doctorInfo2	json	医生2
        /// 医生json
        /// account string （医生姓名）
        /// tel string （联系方式）
        ///     name string  医生姓名
        /// sex  string  医生性别
        /// img  string  医生图片路径
        /// require  string  擅长
        /// into string  简介
        /// honour  string  荣誉
        /// description  string   描述
        ///     schedule  string  排班
        /// 若此医生账号不存在，则错误码返回-1（查询不到对应的医生账户）
        /// </summary>
        /// <param name="doctorInfos">返回参数，医生对象列表</param>
        /// <returns></returns>
        public int GetDoctorsDetail<T>(List<string> accounts, ref List<T> doctorInfos)
        {
            // Sends all given accounts in a single request; callers that may hold many accounts
            // split them into pages first, as GetDoctorsDetails and searchDoctorWithServiceArea
            // do.
            var tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            var req = new GetDoctorsDetailReq();
            req.accounts = accounts;
            // T fixes the element type the response is read into, so the same command fills
            // DoctorInfo or FamousDoctor lists.
            var rsp = new Result<List<T>>();
            try
            {
                tradeService.ExcTrade(
                    "APPMWebService",
                    "GetDoctorsDetail",
                    req,
                    ref rsp);
                if (rsp != null)
                {
                    if (rsp.result != null)
                    {
                        // The caller's list reference is replaced, not appended to; paging callers
                        // therefore pass a fresh list for each page and merge the pages
                        // themselves.
                        doctorInfos = rsp.result;
                    }

                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("APPMWebService GetDoctorsDetail 获取医生详情失败 rsp == null");
                    return -102;
                }
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog("获取医生详情失败", err);
                return -101;
            }
        }


        /// <summary>
        /// Pages accounts 50 at a time through GetDoctorsDetail and appends each page's items to
        /// doctorInfos, keeping what the list already held. Returns -3 for an empty account list,
        /// -2 when doctorInfos ends up empty, and 0 otherwise. Per-page error codes are ignored, so
        /// a failed page is simply missing. accounts must not be null.
        /// </summary>
        public int GetDoctorsDetails<T>(List<string> accounts, ref List<T> doctorInfos)
        {
            int result = 0;
            if (accounts.Count > 0)
            {
                if (doctorInfos == null)
                {
                    doctorInfos = new List<T>();
                }
                int pagesize = 50;
                // Ceiling division: 120 accounts give pages of 50, 50 and 20.
                int pagecount = accounts.Count % pagesize == 0 ? accounts.Count / pagesize : accounts.Count / pagesize + 1;

                for (int i = 0; i < pagecount; i++)
                {
                    List<T> docInfos = new List<T>();
                    this.GetDoctorsDetail(accounts.Skip(i * pagesize).Take(pagesize).ToList(), ref docInfos);
                    // docInfos is never null here, since GetDoctorsDetail only replaces it with a
                    // non-null result.
                    doctorInfos.AddRange(docInfos);
                }
                // Counts the whole list, so items that were present before the call also prevent
                // -2.
                if (doctorInfos.Count == 0)
                {
                    result = -2;
                }
            }
            else
            {
                result = -3;
            }

            return result;
        }
        /// <summary>
        /// Like GetDoctorsDetails, but success depends on the page calls. result starts at -1 and
        /// becomes 0 as soon as any page returns 0, even if that page brought no items. An empty
        /// account list makes zero calls and returns -1.
        /// </summary>
        public int GetDoctorInfos<T>(List<string> accounts, ref List<T> doctorInfos)
        {
            int result = -1;
            if (doctorInfos == null)
            {
                doctorInfos = new List<T>();
            }
            int pagesize = 50;
            int pagecount = accounts.Count % pagesize == 0 ? accounts.Count / pagesize : accounts.Count / pagesize + 1;

            for (int i = 0; i < pagecount; i++)
            {
                List<T> docInfos = new List<T>();
                // Items from a page are kept only when that page's call returned 0; pages that
                // fail add nothing.
                if (this.GetDoctorsDetail<T>(accounts.Skip(i * pagesize).Take(pagesize).ToList(), ref docInfos) == 0)
                {
                    result = 0;
                    if (docInfos != null && docInfos.Count > 0)
                    {
                        doctorInfos.AddRange(docInfos);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Wraps one account in a list and uses GetDoctorsDetails. Its 0 return means at least one
        /// element came back, so doctorInfos[0] exists whenever ret is 0.
        /// </summary>
        public int GetDoctorInfo(string account, ref DoctorInfo doctor)
        {
            if (string.IsNullOrEmpty(account))
            {
                PelveNo.Instance.WriteLog("APPMWebService GetDoctorInfo account为空");
                // A null or empty account is rejected before any remote call.
                return -1;
            }
            List<string> accounts = new List<string>();
            accounts.Add(account);
            List<DoctorInfo> doctorInfos = new List<DoctorInfo>();
            int ret = APPMWebService.Instance.GetDoctorsDetails(accounts, ref doctorInfos);
            if (ret == 0)
            {
                // Only the first returned item is used; doctor is left unchanged on any non-zero
                // code.
                doctor = doctorInfos[0];
            }
            else
            {
                PelveNo.Instance.WriteLog(string.Format("APPMWebService GetDoctorInfo code={0}", ret));
            }
            return ret;
        }

        /// <summary>
        /// Requests the status list under the command GetPayDoctorStatus. The request carries only
        /// what a new GetDoctorsDetailReq holds, since no accounts are set on it.
        /// </summary>
        public int GetOnlineFamouseDoctors(ref List<DoctorStatus> doctorStatuses)
        {
            var tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            TokenIdParam req = new GetDoctorsDetailReq();
            var rsp = new Result<List<DoctorStatus>>();
            try
            {
                tradeService.ExcTrade(
                   "APPMWebService",
                   "GetPayDoctorStatus",
                   req,
                   ref rsp);
                if (rsp != null)
                {
                    if (rsp.result != null)
                    {
                        // As in the other calls, a null result leaves doctorStatuses untouched.
                        doctorStatuses = rsp.result;
                    }

                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("APPMWebService GetDoctorsDetail 获取名医DoctorStatus失败 rsp == null ");
                    return -102;
                }
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog("获取名医DoctorStatus失败", err);
                return -101;
            }

        }
        /// <summary>
        /// Runs in two stages: GetOnlineFamouseDoctors supplies statuses, their accounts are
        /// collected, and details are fetched as FamousDoctor in pages of 99 and appended to
        /// doctors. Returns the status call's code if it failed, -102 when accounts existed but no
        /// detail came back, -101 on an exception, and 0 otherwise.
        /// </summary>
        public int GetFamousDoctors(ref List<FamousDoctor> doctors)
        {
            //在线展示列表
            if (doctors == null)
            {
                doctors = new List<FamousDoctor>();
            }
            List<string> accounts = new List<string>();
            List<DoctorStatus> doctorStatuses = new List<DoctorStatus>();
            try
            {
                int ret = GetOnlineFamouseDoctors(ref doctorStatuses);
                if (ret != 0)
                {
                    PelveNo.Instance.WriteLog("获取名医DoctorStatus失败");
                    return ret;
                }
                if (doctorStatuses.Count > 0)
                {
                    foreach (DoctorStatus status in doctorStatuses)
                    {
                        // Accounts are copied without filtering, so empty or repeated accounts are
                        // sent as they are.
                        accounts.Add(status.account);
                    }
                }
                int pagesize = 99;
                int pagecount = accounts.Count % pagesize == 0 ? accounts.Count / pagesize : accounts.Count / pagesize + 1;

                for (int i = 0; i < pagecount; i++)
                {
                    List<FamousDoctor> doc = new List<FamousDoctor>();
                    // Per-page return codes are ignored; a failed page adds nothing.
                    this.GetDoctorsDetail<FamousDoctor>(accounts.Skip(i * pagesize).Take(pagesize).ToList(), ref doc);
                    if (doc != null)
                    {
                        foreach (FamousDoctor famousDoctor in doc)
                        {
                            doctors.Add(famousDoctor);
                        }
                    }
                }
                if (accounts != null && accounts.Count > 0 && doctors.Count == 0)
                {
                    PelveNo.Instance.WriteLog("获取名医详情失败accounts.count>0 但是doctors.count==0");
                    return -102;
                }
                // ret is 0 at this point, because any other value has already been returned above.
                return ret;

            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog("获取名医失败" + err.Message);
                return -101;
            }


        }

        /// <summary>
        /// Uses the same paging as GetFamousDoctors but starts from the caller's list, which
        /// despite the name doctorStatuses holds account strings. Returns -103 for a null or empty
        /// list, -102 when no detail came back at all, -101 on an exception, and 0 otherwise.
        /// </summary>
        public int GetFamousDoctorsByAccounts(List<string> doctorStatuses, ref List<FamousDoctor> doctors)
        {
            if (doctors == null)
            {
                doctors = new List<FamousDoctor>();
            }
            try
            {
                if (doctorStatuses == null || doctorStatuses.Count <= 0)
                {
                    PelveNo.Instance.WriteLog("获取名医 doctorStatuses==null||doctorStatuses.Count <= 0");
                    return -103;
                }
                int pagesize = 99;
                // Ceiling division: 100 accounts give two pages, of 99 and 1.
                int pagecount = doctorStatuses.Count % pagesize == 0 ? doctorStatuses.Count / pagesize : doctorStatuses.Count / pagesize + 1;

                for (int i = 0; i < pagecount; i++)
                {
                    List<FamousDoctor> doc = new List<FamousDoctor>();
                    this.GetDoctorsDetail<FamousDoctor>(doctorStatuses.Skip(i * pagesize).Take(pagesize).ToList(), ref doc);
                    if (doc != null)
                    {
                        foreach (FamousDoctor famousDoctor in doc)
                        {
                            doctors.Add(famousDoctor);
                        }
                    }
                }
                if (doctors.Count == 0)
                {
                    PelveNo.Instance.WriteLog("获取名医详情失败accounts.count>0 但是doctors.count==0");
                    return -102;
                }
                return 0;
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog("获取名医失败" + err.Message);
                return -101;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns>
        /// 0	成功	anaphylaxisEnabled 药品过敏史检验开关 0关，1开
        //languageAbroadEnabled 护照支付 0关，1开
        //emrSigningEnabled 病历签名: 0表示关闭，1表示支持手写，2表示只支持电子签名
        //bankList 活动银行列表，如缴费界面银行互动前缀
        //isOpenYbIn1s 医保秒出是否开启,1是开启秒出，0不开启秒出，退回订单
        //支付宝安全校验比对开关
        ///payment/alipayBackUrl 不为空，使用他的地址，为空，使用默认的地址，isSS默认地址和用户名的map关系中查找
        ///payment/alipayBackUrlSwitch 是否开启比对，默认开启，只有配置为0时才不开启支付宝页面返回地址比对
        /// 支付宝安全校验比对开关
        /// </returns>
        public int LoadFunctionConfigFromServer()
        {
            // Loads server-side settings, stores every returned key/value pair in
            // SystemParasContainer, and also copies store name, address, phone and chain into
            // RequestCachData.
            List<KeyValue> result = null;
            var tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            // The request carries the token, version, flavor, machine id and OS from
            // RequestCachData, sending whatever those fields hold at call time.
            var req = new GetConfigReq()
            {
                tokenId = RequestCachData.Instance.tokenId,
                ver__ = RequestCachData.Instance.version,
                flavor__ = RequestCachData.Instance.flavor,
                macId__ = RequestCachData.Instance.MacId,
                os__ = RequestCachData.Instance.OS,
            };
            // This Result type is named with its full LORVETRO.Trade.Imp namespace rather than
            // being the Result used by the other methods.
            var rsp = new LORVETRO.Trade.Imp.Result<List<KeyValue>>();
            try
            {
                tradeService.ExcTrade(
                    "APPMWebService",
                    "GetFunctionConfig",
                    req,
                    ref rsp);
                if (rsp != null)
                {
                    result = rsp.result;
                    if (result != null)
                    {
                        foreach (var item in result)
                        {
                            // Every item is stored in SystemParasContainer first, including the
                            // keys the switch below also handles.
                            DradaRio.SysPara.SystemParasContainer.Instance.AddSysPara(item.key, item.value);
                            switch (item.key)
                            {
                                case "storeName":
                                    // These keys take strValue, while the SystemParasContainer
                                    // entry above is built from value.
                                    RequestCachData.Instance.storeName = item.strValue;
                                    break;
                                case "storeAddress":
                                    RequestCachData.Instance.storeAddress = item.strValue;
                                    break;
                                case "storeTel":
                                    RequestCachData.Instance.storeTel = item.strValue;
                                    break;
                                case "chain":
                                    // The chain key uses both fields: value as text becomes
                                    // chainId, and strValue becomes chainName.
                                    RequestCachData.Instance.chainId = item.value.ToString();
                                    RequestCachData.Instance.chainName = item.strValue;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog("APPMWebService LoadFunctionConfigFromServer 获取失败 rsp == null");
                    return -102;
                }
                // Also reached when result is null, so a response with no items still returns its
                // resultCode, converted to int.
                return Convert.ToInt32(rsp.resultCode);
            }
            catch (Exception err)
            {
                // Only the exception message is logged here, not the exception object.
                PelveNo.Instance.WriteLog(err.Message);
                return -101;
            }
        }

        /// <summary>
        /// 获取医保医生
        /// 对获取医保医生进行选择
        /// </summary>
        /// <returns></returns>
        /// 医保医生列表
        /// sdynbs  int 是否展示医保助手
        ///doctor 医生列表
        public int GetSdMedicareDoctor(int type,ref List<DoctorStatus> accounts)
        {
            // Follows the same pattern as GetAllDoctorStatus with the command getSdMedicareDoctor:
            // accounts is replaced only by a non-null result, -102 marks a null response and -101
            // an exception.
            var tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            var req = new getAllDoctorStatusReq();
            req.type = type;
            var rsp = new Result<List<DoctorStatus>>();
            try
            {
                tradeService.ExcTrade(
                    "APPMWebService",
                    "getSdMedicareDoctor",
                    req,
                    ref rsp);
                if (rsp != null)
                {
                    if (rsp.result != null)
                    {
                        accounts = rsp.result;
                    }

                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("APPMWebService getSdMedicareDoctor 获取医生状态列表失败rsp == null");
                    return -102;
                }
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog("getSdMedicareDoctor 获取医生状态列表失败", err);
                return -101;
            }
        }

        /// <summary>
        ///[1]药店id 	storeId	String			
        ///收药店信息，参看结构体类型
        ///DrugStore
        /// </summary>
        /// <returns></returns>
        public int GetStoreInfoByStoreId(string storeId, ref LORVETRO.Trade.APPMWebService.Entries.RequestEntry.DrugStore drugStore)
        {
            var tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            var req = new GetByStoreIdReq();
            long tempId = 0;
            // storeId must parse as a long; null, empty or non-numeric text fails TryParse and
            // returns -103 without a remote call.
            bool isNum = long.TryParse(storeId, out tempId);
            if (!isNum)
            {
                PelveNo.Instance.WriteLog(string.Format("APPMWebService GetStoreInfoByStoreId 转换药店ID到整型失败,{0}", storeId));
                return -103;
            }
            req.storeId = tempId;
            var rsp = new Result<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.DrugStore>();

            try
            {
                tradeService.ExcTrade(
                    "APPMWebService",
                    "getStoreInfoByStoreId",
                    req,
                    ref rsp);
                if (rsp != null)
                {
                    if (rsp.result != null)
                    {
                        // drugStore keeps its previous value when the response has no result.
                        drugStore = rsp.result;
                    }
                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog(string.Format("APPMWebService GetStoreInfoByStoreId 获取药店信息失败,{0}", storeId));
                    return -102;
                }
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog(string.Format("GetStoreInfoByStoreId 获取药店信息失败,{0}", storeId), err);
                return -101;
            }
        }
        /// <summary>
        /// 对公共服务接口的服务进行调用并确认结果
        /// </summary>
        /// <typeparam name="T">响应数据的类型</typeparam>
        /// <param name="serviceName">服务名称</param>
        /// <param name="commondName">服务方法</param>
        /// <param name="req">请求对象</param>
        /// <param name="rsp">响应对象</param>
        /// <returns></returns>
        public int CallService<T,U>(string serviceName, string commondName, IRequestEntry req, ref Result<T,U> rsp)
        {
            // Unlike the per-command methods, this checks the ExcTrade return first. A non-zero
            // transport code is logged and returned; then a null rsp gives -1002; then a non-zero
            // resultCode is logged with rsp.msg and returned; any exception gives -1001. A 0
            // return therefore means both the call and the server reported success.
            try
            {
                var tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                int ret = tradeService.ExcTrade(
                    serviceName,
                    commondName,
                    req,
                    ref rsp);
                if (ret != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("{0} {1} rcode={2}", serviceName, commondName, ret));
                    return ret;
                }
                
                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog(serviceName + " "+ commondName+" rsp == null");
                    return -1002;
                }
                if (rsp.resultCode != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("{0} {1} rsp.resultCode={2} rsp.msg={3}", serviceName, commondName, rsp.resultCode, rsp.msg));
                    return rsp.resultCode;
                }

                // resultCode is 0 here.
                return rsp.resultCode;
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog(serviceName + " " + commondName + " 异常", err);
                return -1001;
            }

        }

        /// <summary>
        /// Shortcut that fixes the service name to APPMWebService; GetLocalPharm, PcSearchPicUrl
        /// and SaveLocalPharmAudit go through it.
        /// </summary>
        public int CallService<T,U>(string commondName, IRequestEntry req, ref Result<T,U> rsp)
        {
            return this.CallService("APPMWebService", commondName, req, ref rsp);
        }

        //获取医保医生
        public int GetInsuranceDoctors(int type,int onlineType,ref List<DoctorStatus> doctors)
        {
            // Sends both type and onlineType in getInsuranceDoctorsReq. Codes follow
            // GetOnlineDoctorStatus: -10002 for a null response and -10001 for an exception.
            var tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            var req = new getInsuranceDoctorsReq();
            req.type = type;
            req.online = onlineType;
            var rsp = new Result<List<DoctorStatus>>();
            try
            {
                tradeService.ExcTrade(
                    "APPMWebService",
                    "getInsuranceDoctors",
                    req,
                    ref rsp);
                if (rsp != null)
                {
                    if (rsp.result != null)
                    {
                        doctors = rsp.result;
                    }
                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("APPMWebService GetInsuranceDoctors rsp == null");
                    return -10002;
                }
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog("APPMWebService GetInsuranceDoctors ", err);
                return -10001;
            }
        }

        /// <summary>
        /// 获取药店服务支持配置
        /// </summary>
        /// <returns>
        /// 0	成功	
        /// dsupport 是否支持医保店员销处方
        /// spadvisory 执业药师线上购药
        /// yyadvisory 用药指导线上购药
        /// drugtax 线下处方缴费
        /// 拉取频率建议为启动检查一次，或者切换药店检查一次
        /// </returns>
        public int GetStoreSupportCfg(ref StoreSupportCfg supportCfg)
        {
            long tempId = 0;
            // Reads the current store from RequestCachData, so the result follows whatever store
            // is set there; a non-numeric ID returns -103 before any call.
            bool isNum = long.TryParse(RequestCachData.Instance.storeID, out tempId);
            if (!isNum)
            {
                PelveNo.Instance.WriteLog(string.Format("APPMWebService GetStoreSupportCfg 转换药店ID到整型失败,{0}", RequestCachData.Instance.storeID));
                return -103;
            }
            var tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            var req = new GetByStoreIdReq();
            req.storeId = tempId;
            var rsp = new Result<StoreSupportCfg>();
            try
            {
                tradeService.ExcTrade(
                    "APPMWebService",
                    "getStoreSupportCfg",
                    req,
                    ref rsp);
                if (rsp != null)
                {
                    if (rsp.result != null)
                    {
                        // supportCfg is replaced only by a non-null result.
                        supportCfg = rsp.result;
                    }
                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("APPMWebService GetStoreSupportCfg rsp == null");
                    return -10002;
                }
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog("APPMWebService GetStoreSupportCfg ", err);
                return -10001;
            }
        }

        /// <summary>
        /// 选择医生
        /// </summary>
        /// <param name="doctorStatuses"></param>
        /// <returns></returns>
        public DoctorStatus SelectOnlineDoctor(List<DoctorStatus> doctorStatuses)
        {
            // Null or empty input returns null without looking at any status.
            if (doctorStatuses == null || doctorStatuses.Count == 0)
            {
                return null;
            }
            // Doctors with status 0 are chosen from first. Status 1 is tried only when none has 0,
            // and no other status value is ever selected.
            var dockingDoctor = doctorStatuses.FindAll((DoctorStatus d) => { return d.status == 0; });
            if (dockingDoctor != null && dockingDoctor.Count > 0)
            {
                return GetRandomDoctorStatus(dockingDoctor);
            }
            var onlineDoctor = doctorStatuses.FindAll((DoctorStatus d) => { return d.status == 1; });
            if (onlineDoctor != null && onlineDoctor.Count > 0)
            {
                return GetRandomDoctorStatus(onlineDoctor);
            }
            // Reached when no doctor has status 0 or 1.
            return null;
        }

        /// <summary>
        /// 在线医生集合中随机选择
        /// </summary>
        /// <param name="doctorStatuses"></param>
        /// <returns></returns>
        public DoctorStatus GetRandomDoctorStatus(List<DoctorStatus> doctorStatuses)
        {
            if (doctorStatuses == null || doctorStatuses.Count == 0)
            {
                return null;
            }
            // A single entry is returned without creating a Random.
            if (doctorStatuses.Count == 1)
            {
                return doctorStatuses[0];
            }
            Random ran = new Random();
            // The upper bound of Next is exclusive: with 3 entries the index is 0, 1 or 2.
            int index = ran.Next(0, doctorStatuses.Count);
            return doctorStatuses[index];
        }
        /// <summary>
        /// 在在线医生中挑选一个
        /// </summary>
        /// <param name="doctorStatuses"></param>
        /// <returns></returns>
        public DoctorInfo GetRandomOnlineDoctor(List<DoctorStatus> doctorStatuses)
        {
            // Picks one status through SelectOnlineDoctor and fetches that doctor's details.
            // Returns null when nothing can be picked but throws when the detail lookup fails, so
            // callers must handle both outcomes.
            if (doctorStatuses == null || doctorStatuses.Count == 0)
            {
                return null;
            }
            List<string> docAccounts = new List<string>();
            List<DoctorInfo> doctorInfos = new List<DoctorInfo>();
            var selectedDoctor = APPMWebService.Instance.SelectOnlineDoctor(doctorStatuses);
            if (selectedDoctor != null)
            {
                docAccounts.Add(selectedDoctor.account);
            }
            if (docAccounts.Count == 0)
            {
                return null;
            }
            // A non-zero code, such as -2 when no detail came back, raises the exception below.
            int result = APPMWebService.Instance.GetDoctorsDetails(docAccounts, ref doctorInfos);
            if (result != 0)
            {
                throw new Exception(string.Format("获取医生详情失败 code={0}", result));
            }
            if (doctorInfos == null || doctorInfos.Count == 0)
            {
                throw new Exception(string.Format("获取医生失败：医生列表为空"));
            }
            return doctorInfos[0];
        }

        /// <summary>
        /// 将医生集体状态集合转换为一个字符串
        /// </summary>
        /// <param name="doctorStatuses"></param>
        /// <returns></returns>
        public string GetDoctorAccountStrBy(List<DoctorStatus> doctorStatuses)
        {
            // Returns null for null or empty input; entries with a null or empty account are
            // dropped before joining, so accounts a, empty and b give a|b, and a list with no
            // usable account gives an empty string rather than null.
            if (doctorStatuses == null || doctorStatuses.Count == 0)
            {
                return null;
            }
            //如果集合中中的字典里没有医生号这一项就删除了
            return string.Join("|", doctorStatuses.FindAll((DoctorStatus d) => { return !string.IsNullOrEmpty(d.account); }).ConvertAll(d => d.account));
        }


        /// <summary>
        /// 将医生集体状态集合转换为一个字符串
        /// </summary>
        /// <param name="doctorStatuses"></param>
        /// <returns></returns>
        public string GetDoctorAccountStrByDoctorInfo(List<DoctorInfo> doctorStatuses)
        {
            // Same joining as GetDoctorAccountStrBy, applied to the accounts of DoctorInfo items.
            if (doctorStatuses == null || doctorStatuses.Count == 0)
            {
                return null;
            }
            //如果集合中中的字典里没有医生号这一项就删除了
            return string.Join("|", doctorStatuses.FindAll((DoctorInfo d) => { return !string.IsNullOrEmpty(d.account); }).ConvertAll(d => d.account));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="busiId">处方id</param>
        /// <param name="result">出参，药师信息</param>
        /// <param name="code">入参，D01或A01 标记处方类型</param>
        /// <returns></returns>
        public int GetLocalPharm(long busiId, ref List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.LocalPharm> result, string code = null)
        {
            try
            {
                // An empty or null code selects GetHotelPharm, and any other value selects
                // GetDrugStorePharmacist; code is sent in the request in both cases.
                string apiName = string.IsNullOrEmpty(code) ? "GetHotelPharm" : "GetDrugStorePharmacist";
                GetHotelPharmParam param = new GetHotelPharmParam();
                param.BusinessId = busiId;
                param.code = code;
                var response = new Result<List<LocalPharm>, object>();
                // CallService already folds transport errors, null responses and server codes into
                // ret, so result is replaced only on full success.
                int ret = this.CallService(apiName, param, ref response);
                if (ret == 0)
                {
                    result = response.result;
                }

                return ret;
            }
            catch (Exception err)
            {
                // This catch covers failures outside CallService, which handles its own
                // exceptions, and reports them as -1.
                PelveNo.Instance.WriteLog(err.ToString());
                return -1;
            }
        }
        /// <summary>
        /// 处方药师审核拉取处方图片
        /// 
        /// 获取处方结算图
        /// </summary>
        /// <param name="busiId">处方id</param>
        /// <param name="res">拉取的资料</param>
        /// <param name="code">医保取值A01，为空或其他值是D01</param>
        /// <returns></returns>
        public int PcSearchPicUrl(long busiId, ref SearchPicRsp res, string code = null)
        {
            try
            {
                // An empty or null code selects reviewRecipe, and any other value selects
                // showRecipe.
                string apiName = string.IsNullOrEmpty(code) ? "reviewRecipe" : "showRecipe";
                SearchPicParam param = new SearchPicParam();
                param.busiId = busiId;
                param.code = code;
                var response = new Result<SearchPicRsp, object>();
                int ret = this.CallService(apiName, param, ref response);
                if (ret == 0)
                {
                    // res keeps its previous value on any non-zero ret.
                    res = response.result;
                }

                return ret;
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog(err.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 提交药师审核
        /// </summary>
        /// <param name="req">请求类</param>
        /// <param name="response">响应类</param>
        /// <returns></returns>
        public int SaveLocalPharmAudit(LORVETRO.Trade.APPMWebService.Entries.RequestEntry.SavaLocalPharmAudit req, ref Result<object, SavaLocalPharmAuditData> response)
        {
            try
            {
                // The null-conditional read lets a null req select saveHotelPharmAudit; req itself
                // is still passed on as given.
                string apiName = string.IsNullOrEmpty(req?.code) ? "saveHotelPharmAudit" : "saveStorePharmacistAuditResult";
                if (response == null)
                {
                    // Creates a response when the caller passes null, so CallService has an
                    // instance to pass by ref, and the caller receives that object back.
                    response = new Result<object, SavaLocalPharmAuditData>();
                }
                return this.CallService(apiName, req, ref response);
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog(err.ToString());
                return -1;
            }
        }
    }
}
