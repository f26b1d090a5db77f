/*
 * Wraps a remote HTTP API for the store client. Each request method builds a body object and
 * stamps it with the session token and, in most cases, the assembly version, flavor and serviceId.
 * It posts the body as JSON through one shared HttpWebService, copies the reply's payload into a
 * ref argument and returns the reply's resultCode as an int. The class is a lazily created
 * singleton whose constructor reads the base URL, token and store id from configuration; Login
 * replaces the token and store id and writes them, with store details, back to configuration and
 * to the shared RequestCachData cache. Some methods first ask the trade service config for a
 * mapped path and fall back to a fixed path when none comes back. The request methods catch
 * exceptions, log them through App.OSSLog and return -1, and UploadIDCardPhotoNew assembles its
 * own multipart body instead of using the JSON helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Specialized;
using System.Net;
using System.IO;

namespace JalriNix
{
    
    
    public class APPMWebService
    {
        /// <summary>
        /// Session token sent as tokenId by most calls; loaded from the tokenID config key at
        /// construction and replaced, in memory and in config, by a Login that returns a store.
        /// </summary>
        private string token_id = "";
        /// <summary>
        /// Store id kept as text; GetADInfo parses it with long.Parse and GetLatestVersion with
        /// Convert.ToInt64, so a non-numeric value makes those calls throw and return -1 before any
        /// request is sent.
        /// </summary>
        private string store_id = "";

        /// <summary>
        /// Assigned only inside GetInstance and never cleared, so the token, store id and base URL
        /// held by that one object last for the whole process.
        /// </summary>
        private static APPMWebService instance = null;//声明一个static变量保存类的实例
        /// <summary>
        /// One HttpWebService reused by all JSON requests of this instance; UploadIDCardPhotoNew is
        /// the only request method that builds and sends its own HttpWebRequest instead.
        /// </summary>
        private HttpWebService web_service = new HttpWebService();

        /// <summary>
        /// Prefix joined by plain string concatenation to paths such as "pc!pcDevieLogin.ft", which
        /// have no leading separator, so the configured value has to end with one.
        /// </summary>
        public string base_url = "";
        public string BrameDex_base_url = "";
        /// <summary>
        /// Static, so every caller sees one value; sent as flavor__, copied into RequestCachData at
        /// login, and replaced by the server's reply in UpdateSoftVersion, after which later
        /// requests send the new value.
        /// </summary>
        public static string flavor = string.Empty;
        /// <summary>
        /// Static and never assigned in this class, so it carries whatever other code sets, or an
        /// empty string; sent as serviceId__ and copied into RequestCachData at login.
        /// </summary>
        public static string serviceId = string.Empty;
        private string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// Resolved once per instance from the trade IoC factory; the as-cast gives null if the
        /// returned object does not implement ITradeServerConfig, and GetTradeUrl would then throw
        /// inside the callers' try blocks, making them return -1.
        /// </summary>
        private LORVETRO.Trade.Interface.ITradeServerConfig tradeImp = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeServerConfig;
        /// <summary>
        /// Private, so the only way to get an object is GetInstance; configuration is read once
        /// here, so edits made to these keys elsewhere after construction are not picked up, apart
        /// from the values Login sets itself.
        /// </summary>
        private APPMWebService()
        {
             base_url = AppNetConfigSetting.GetValue("WebServiceUrl");
            token_id = AppConfigSetting.GetValue("tokenID");
            store_id = AppConfigSetting.GetValue("storeID");
        }
        
        /// <summary>
        /// Lazy creation on the first call with a plain null check; the first caller pays for
        /// reading configuration and resolving the trade service, later callers get the same
        /// object.
        /// </summary>
        public static APPMWebService GetInstance()
        {
            if (instance == null)
                instance = new APPMWebService();
            return instance;
        }

        /// <summary>
        /// 接口调用异常时返回的错误码（各接口在异常时都返回 -1）
        /// </summary>
        public static int getErrorCode()
        {
            return -1;
        }

        /// <summary>
        /// Mirrors the logged-in store into process-wide caches: store fields (storeid and chainId
        /// as strings) plus this instance's version and the static serviceId and flavor go to
        /// RequestCachData, and the psychiatry flag goes to StoreInfoDmn. Login calls it only with
        /// a non-null store, which it needs since every field is dereferenced.
        /// </summary>
        private void InitDSTerminalDmnData(LORVETRO.Trade.APPMWebService.Entries.RequestEntry.DrugStore store)
        {
            LORVETRO.Trade.RequestCachData.Instance.tokenId = store.tokenId;

            LORVETRO.Trade.RequestCachData.Instance.storeID = store.storeid.ToString();
            LORVETRO.Trade.RequestCachData.Instance.storeName = store.cnName;
            LORVETRO.Trade.RequestCachData.Instance.storeAddress = store.addr;
            LORVETRO.Trade.RequestCachData.Instance.storeTel = store.phone;
            LORVETRO.Trade.RequestCachData.Instance.regionId = store.regionId;

            LORVETRO.Trade.RequestCachData.Instance.version = this.version;
            LORVETRO.Trade.RequestCachData.Instance.serviceId = serviceId;
            LORVETRO.Trade.RequestCachData.Instance.flavor    = flavor;
            LORVETRO.Trade.RequestCachData.Instance.chainId = store.chainId.ToString();
            LORVETRO.Trade.RequestCachData.Instance.chainName = store.chainName;

            DradaRio.Store.StoreInfoDmn.Instance.psychiatry = store.psychiatry;
        }

        /// <summary>
        /// Picks the service name from code: null or empty selects "PCService", anything else, for
        /// example "1" or "new", selects "PCService_new"; then asks the trade config for the path
        /// of commandCode under that service. Callers treat a null or empty answer as no mapping
        /// and fall back to a fixed path.
        /// </summary>
        private string GetTradeUrl(string commandCode, string code = null)
        {
            string serviceName = "PCService";
            if (!string.IsNullOrEmpty(code))
                serviceName = "PCService_new";
            string tradeUrl = tradeImp.GetTradeUrl(serviceName, commandCode);
            return tradeUrl;
        }


        /// <summary>
        /// Posts account, password, version and flavor, with no token yet, using a 60-second
        /// timeout. The payload is a DrugStore; when present it becomes the new session, is saved
        /// to config and mirrored to the caches. Returns the server's resultCode, or -1 if anything
        /// throws, including a missing reply.
        /// </summary>
        public int Login(string accout, string password, ref LORVETRO.Trade.APPMWebService.Entries.RequestEntry.DrugStore store)
        {
            try
            {
                string url = base_url + "pc!pcDevieLogin.ft";
                LoginParam loginParam = new LoginParam();
                loginParam.userAcct = accout;
                loginParam.password = password;

                loginParam.ver__ = version;
                loginParam.flavor__ = flavor;
                Result<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.DrugStore> result = null;

                // Explicit type arguments fix the request and reply shapes; when the post fails in
                // transport or parsing, result stays null and the next line throws into the catch.
                web_service.PostHttpData<LoginParam, Result<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.DrugStore>>(url,
                    loginParam,
                    ref result,
                    60000);

                // Overwrites the caller's store before any check, so a reply without payload
                // leaves the caller holding null.
                store = result.result;

                // Logged before the null check, so failed logins appear in the log too; only the
                // account, code and message are written.
                SyreTia.Log.PelveNo.Instance.WriteLog("Login accout:" + accout + " 返回, resultCode:" + result.resultCode + " ,msg:" + result.msg + "  ");

                // A null store means no session was produced: token_id, store_id and the saved
                // config keep their previous values.
                if (store != null)
                {
                    // In-memory session updated first, so requests made through this singleton
                    // right afterwards use the new token and store id.
                    token_id = store.tokenId;
                    store_id = store.storeid.ToString();
                    // Persisting these keys lets the next process start with the same token and
                    // store id, because the constructor reads tokenID and storeID.
                    AppConfigSetting.SetValue("tokenID", token_id);
                    AppConfigSetting.SetValue("storeID", store.storeid.ToString());
                    AppConfigSetting.SetValue("storeName", store.cnName); 
                    AppConfigSetting.SetValue("storeAddress", store.addr); 
                    AppConfigSetting.SetValue("storeTel", store.phone); 
                    AppConfigSetting.SetValue("regionId", store.regionId);
                    AppConfigSetting.SetValue("chainId", store.chainId.ToString());
                    AppConfigSetting.SetValue("chainName", store.chainName);
                    // Runs after the config writes, copying the same store into RequestCachData
                    // and StoreInfoDmn.
                    InitDSTerminalDmnData(store);
                }

                // Returns the server's own code unchanged; a resultCode that Convert.ToInt32
                // cannot read throws and becomes -1 through the catch.
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                // Only e.ToString() is logged; callers see just -1, the value getErrorCode also
                // returns.
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <returns></returns>
        public int Logout()
        {
            // Sends only version, flavor and serviceId, with no tokenId, and returns the server's
            // code; token_id and the saved config are left as they were, so only a later Login
            // replaces them.
            try
            {

                string url = base_url + "pc!pcDeviceLogout.ft";
                CommonParam param = new CommonParam();

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                
                Result<object> result = null;

                web_service.PostHttpData<CommonParam, Result<object>>(url,
                    param,
                    ref result,
                    60000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Posts only tokenId and type, without ver__, flavor__ or serviceId__, to a path that has
        /// no .ft or .action suffix; dInfos receives the returned list, which may be null.
        /// </summary>
        public int searchDoctorWithServiceArea(int type ,ref List<DradaRio.DoctorInfo> dInfos)
        {
            try
            {
                string url = base_url + "pc!getAllDoctorByGroup";

                QueryDoctorParam queryDoctorParam = new QueryDoctorParam();
                queryDoctorParam.tokenId = token_id;
                queryDoctorParam.type = type;
                Result<List<DradaRio.DoctorInfo>> result = null;

                web_service.PostHttpData<QueryDoctorParam, Result<List<DradaRio.DoctorInfo>>>(url,
                    queryDoctorParam,
                    ref result,
                    60000);

                dInfos = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Fetches one doctor's detail by account with a 10-second timeout instead of the usual 60;
        /// a slower reply makes the post fail, leaves result null and the method return -1.
        /// </summary>
        public int QueryDetail(string accout, ref DoctorDetail detail)
        {
            try
            {
                string url = base_url + "pc!pcGetDoctorDetail.ft";
                QueryDetail qDetail = new QueryDetail();
                qDetail.account = accout;
                qDetail.tokenId = token_id;

                qDetail.ver__ = version;
                qDetail.flavor__ = flavor;
                qDetail.serviceId__ = serviceId;
                
                Result<DoctorDetail> result = null;
                web_service.PostHttpData<QueryDetail, Result<DoctorDetail>>(url,
                    qDetail,
                    ref result,
                    10000);

                detail = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }
        /// <summary>
        /// 提交医生评价
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="grade"></param>
        /// <param name="code">1新进程提交评价,其他值如果为null表示旧进程的评价,否则忽略</param>
        /// <returns></returns>
        public int SubmitEva(string busiId, string grade,string code=null)
        {
            // One code value drives both routing and the body: null tries the PCService mapping,
            // any non-empty value tries PCService_new, and an empty mapping in either case falls
            // back to pc!pcUploadCousultEvaluation.ft. The same code is then sent in the body's
            // code field, null when omitted.
            try
            {
                string url;
                string commandCode = "pcUploadCousultEvaluation";
                string tmpUrl = GetTradeUrl(commandCode,code);
                if (string.IsNullOrEmpty(tmpUrl))
                {
                    url = base_url + "pc!pcUploadCousultEvaluation.ft";
                }
                else
                {
                    // Mapped paths are relative and are appended to base_url exactly like the
                    // fixed fallback paths.
                    url = base_url + tmpUrl;

                }
                var param = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.SubmitEvaluation();
                param.busiId = busiId;
                param.grade = grade;
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.code = code;
                Result<object> result = null;

                web_service.PostHttpData<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.SubmitEvaluation,
                    Result<object>>(url,
                    param,
                    ref result,
                    60000);


                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int GetADInfo(ref List<ADInfoRes> ADInfoList)
        {
            // Requests the ad list for the current store with type fixed at 0; the store id must
            // be numeric because it is parsed to long before anything is sent.
            try
            {
                string url = base_url + "pc!pcSearchADinfo.ft";
                ADInfo param = new ADInfo();
                // long.Parse throws on null, empty or non-numeric text such as "abc", and the
                // catch turns that into -1 with no request sent.
                param.storeId = long.Parse(store_id);
                param.tokenId = token_id;
                param.type = 0;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

                Result<List<ADInfoRes>> result = null;

                web_service.PostHttpData<ADInfo, Result<List<ADInfoRes>>>(url,
                    param,
                    ref result,
                    60000);

                ADInfoList = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int GetConsultRecordCount(ref int result)
        {
            // Returns the server's code and writes the record count into the ref int; the count
            // arrives in the untyped result field of a Result<object>.
            try
            {
                string url = base_url + "pc!pcGetConsultRecordCount.action";

                QueryConsultRecordCountParam param = new QueryConsultRecordCountParam();
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

                Result<object> res = null;

                web_service.PostHttpData<QueryConsultRecordCountParam, Result<object>>(url,
                    param,
                    ref res,
                    60000);
                // Convert.ToInt32 on the untyped payload: a JSON number 12 yields 12, a null
                // payload yields 0, and non-numeric text throws, so the method returns -1 with the
                // caller's int left unchanged.
                result = Convert.ToInt32(res.result);
                return Convert.ToInt32(res.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int GetConsultRecordAbstract(string beginDate, string endDate, int type,
            ref List<LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.ConsultRecordAbstract> abstractList)
        {
            // Always passes "new", so only the PCService_new mapping for pcSearchConsultRecord is
            // consulted. The date strings and type are forwarded exactly as the caller gives them,
            // with no parsing here.
            try
            {
                string commandCode = "pcSearchConsultRecord";
                string tmpUrl = GetTradeUrl(commandCode, "new");
                string url;
                if (string.IsNullOrEmpty(tmpUrl))
                {
                    //旧的问诊记录请求接口
                    url = base_url + "pc!pcSearchConsultRecordAbstract.action";
                }
                else
                {
                    //新的问诊记录请求接口
                    url = base_url + tmpUrl;
                }

                var param = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.QueryConsultRecordAbstractParam();
                param.tokenId = token_id;
                param.startTime = beginDate;
                param.endTime = endDate;
                param.type = type;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

                Result<List<LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.ConsultRecordAbstract>> result = null;

                web_service.PostHttpData<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.QueryConsultRecordAbstractParam,
                    Result<List<LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.ConsultRecordAbstract>>>(url,
                    param,
                    ref result,
                    60000);

                abstractList = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int UploadPicPath(string picPath, string busiId,
            ref LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.UploadPicRes res)
        {
            // Sends the picture path as authPicUrl together with busiId; only that string travels
            // in this request, no file content.
            try
            {
                string url = base_url + "pc!pcUploadPicPath.action";

                UploadPicParam param = new UploadPicParam();
                param.tokenId = token_id;
                param.busiId = busiId;
                param.authPicUrl = picPath;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

                Result<LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.UploadPicRes> result = null;

                web_service.PostHttpData<UploadPicParam, Result<LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.UploadPicRes>>(url,
                    param,
                    ref result,
                    60000);

                res = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }


        public int GetLatestVersion(string programType, ref LORVETRO.Trade.APPMWebService.Entries.RequestEntry.Version version)
        {
            // Queries the newest client version for a program type and the current store, reading
            // the payload from a PharResult envelope's resultObject rather than a Result's result.
            try
            {
                string url = base_url + "pc!getClientVersion.ft";

                VersionParam param = new VersionParam();
                // programType must be numeric text: "2" becomes 2, null becomes 0, and "abc"
                // throws, so the method returns -1.
                param.type = Convert.ToInt32(programType);

                // this. is needed because the ref parameter named version hides the field.
                param.ver__ = this.version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                // Convert.ToInt64 gives 0 for a null store_id and throws on non-numeric text.
                param.storeId = Convert.ToInt64(store_id);

                PharResult<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.Version> result = null;
                web_service.PostHttpData<VersionParam, PharResult<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.Version>>(url,
                    param,
                    ref result,
                    60000);

                // Writes into the ref parameter, not into the version field.
                version = result.resultObject;


                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int GetRemoteUrl(ref List<UrlRes> urlList)
        {
            // Posts the token and common fields and hands back the server's URL list unchanged,
            // possibly null.
            try
            {
                string url = base_url + "pc!pcGetRemoteUrl.action";
                GetUrlParam param = new GetUrlParam();
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

                Result<List<UrlRes>> result = null;

                web_service.PostHttpData<GetUrlParam, Result<List<UrlRes>>>(url,
                    param,
                    ref result,
                    60000);

                urlList = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int QueryRecommendDrugRecord(string beginDate, string endDate, int type,
            ref List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes> rdInfoList)
        {
            // Same routing as GetConsultRecordAbstract: "new" selects the PCService_new mapping
            // for pcSearchRecommend, with pc!pcSearchRecommendAbstract.action as fallback; dates
            // and type are sent unchanged.
            try
            {
                string commandCode = "pcSearchRecommend";
                string tmpUrl = GetTradeUrl(commandCode, "new");
                string url;
                if (string.IsNullOrEmpty(tmpUrl))
                {
                    //旧的推荐药品请求接口
                    url = base_url + "pc!pcSearchRecommendAbstract.action";
                }
                else
                {
                    //新的推荐药品请求接口
                    url = base_url + tmpUrl;
                }
                QueryDrugRecordAbstractParam param = new QueryDrugRecordAbstractParam();
                param.tokenId = token_id;
                param.startTime = beginDate;
                param.endTime = endDate;
                param.type = type;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                Result<List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes>> result = null;

                web_service.PostHttpData<QueryDrugRecordAbstractParam,
                    Result<List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes>>>(url,
                    param,
                    ref result,
                    60000);

                rdInfoList = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 查询问诊详情
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="record"></param>
        /// <param name="code">1为新进程请求,null或其他是任意值为旧进程请求</param>
        /// <returns></returns>
        public int QueryConsultRecordDetail(long busiId, 
            ref LORVETRO.Trade.APPMWebService.Entries.ConsultRecordDetail record,string code=null)
        {
            // code picks the mapping (null gives PCService, a non-empty value such as "1" gives
            // PCService_new) and is also sent in the body; the detail of the consultation busiId
            // is written to record.
            try
            {
                string url;
                string commandCode = "pcGetConsultRecordDetails";
                string tmpUrl=GetTradeUrl(commandCode,code);
                if (string.IsNullOrEmpty(tmpUrl))
                {
                    url = base_url + "pc!pcGetConsultRecordDetails.action";
                }
                else
                {
                    url = base_url + tmpUrl;

                }

                var param = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.QueryConsultRecordDetailParam();
                param.tokenId = token_id;
                param.busiId = busiId;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

                param.code = code;

                Result<LORVETRO.Trade.APPMWebService.Entries.ConsultRecordDetail> result = null;

                web_service.PostHttpData<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.QueryConsultRecordDetailParam,
                    Result<LORVETRO.Trade.APPMWebService.Entries.ConsultRecordDetail>>(url,
                    param,
                    ref result,
                    60000);

                record = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int UpdateStatus(int status)
        {
            // Reports a status number together with the MAC id held in RequestCachData; status is
            // forwarded without any range check.
            try
            {
                string url = base_url + "pc!pcUpdateStatus.action";

                UpdateState state = new UpdateState();
                state.status = status;
                state.tokenId = token_id;

                state.ver__ = version;
                state.flavor__ = flavor;
                state.serviceId__ = serviceId;
                // Read from the shared cache at call time, so it is whatever other code stored
                // there before this call.
                state.macId = LORVETRO.Trade.RequestCachData.Instance.MacId;
                Result<object> result = null;

                web_service.PostHttpData<UpdateState, Result<object>>(url,
                    state,
                    ref result,
                    60000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int GetFunctionConfig(ref List<KeyValue> configInfo)
        {
            // Sends token, version and flavor but no serviceId__, and returns the server's
            // key/value configuration list.
            try
            {
                string url = base_url + "pc!pcGetConfig.action";

                GetConfigParam param = new GetConfigParam();
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;

                Result<List<KeyValue>> result = null;

                web_service.PostHttpData<GetConfigParam, Result<List<KeyValue>>>(url,
                    param,
                    ref result,
                    60000);

                configInfo = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int UpdateSoftVersion(string softVersion, string macId, string ip, string addr,string networkName)
        {
            // Reports client build, MAC id, IP, address and network name without tokenId, ver__ or
            // flavor__; the reply's payload is a string that becomes the new flavor for all later
            // requests.
            try
            {
                string url = base_url + "pc!updateSoftVersion.action";

                UpdateSoftVersionParam param = new UpdateSoftVersionParam();
                param.softVersion = softVersion;
                param.macId = macId;
                param.ip = ip;
                param.addr = addr;
                param.networkName = networkName;

                Result<string> result = null;

                web_service.PostHttpData<UpdateSoftVersionParam, Result<string>>(url,
                    param,
                    ref result,
                    60000);



                // Runs before the code is converted, so even a non-success reply replaces flavor,
                // with null if the payload is null; if the post left result null this line throws
                // first and flavor keeps its old value.
                flavor = result.result;
                // Kept in step with the static field so code that reads RequestCachData sees the
                // same flavor.
                LORVETRO.Trade.RequestCachData.Instance.flavor = result.result;


                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int QueryDocDep(string account, ref List<DocDepInfo> dd_list)
        {
            // Looks up department data for a doctor account; dd_list receives the server's list,
            // possibly null.
            try
            {
                string url = base_url + "pc!queryDocDep.action";
                GetDocDepParam param = new GetDocDepParam();

                param.account = account;
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

                Result<List<DocDepInfo>> result = null;

                web_service.PostHttpData<GetDocDepParam, Result<List<DocDepInfo>>>(url,
                    param,
                    ref result,
                    60000);
                dd_list = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }
        /// <summary>
        /// The ref parameter is named param, so the request body is param1; hospitalId is sent
        /// alongside the account.
        /// </summary>
        public int pcGetProveData(string account,long hospitalId, ref GetProveDataResponseParam param)
        {
            try
            {
                string url = base_url + "pc!pcGetProveData.action";
                GetProveDataRequestParam param1 = new GetProveDataRequestParam();

                param1.account = account;
                param1.tokenId = token_id;
                param1.hospitalId = hospitalId;

                param1.ver__ = version;
                param1.flavor__ = flavor;
                param1.serviceId__ = serviceId;

                Result<GetProveDataResponseParam> result = null;

                web_service.PostHttpData<GetProveDataRequestParam, Result<GetProveDataResponseParam>>(url,
                    param1,
                    ref result,
                    60000);
                param = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int GetPhonePres(string phone, int page, int rows, ref GetPhonePresRsp rsp)
        {
            // Pages prescriptions by phone, always asking for the PCService_new mapping of
            // getPhonePres and falling back to pc!getPhonePres.action; page and rows are forwarded
            // as given.
            try
            {
                string url;
                string commandCode = "getPhonePres";
                string tmpUrl = GetTradeUrl(commandCode, "new");
                if (string.IsNullOrEmpty(tmpUrl))
                {
                    url = base_url + "pc!getPhonePres.action";
                }
                else
                {
                    url = base_url + tmpUrl;
                }

                GetPhonePresParam param = new GetPhonePresParam();
                param.phone = phone;
                param.tokenId = token_id;
                param.page = page;
                param.rows = rows;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

                Result<GetPhonePresRsp> result = null;

                web_service.PostHttpData<GetPhonePresParam, Result<GetPhonePresRsp>>(url,
                    param,
                    ref result,
                    60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 绑定处方
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="busiId"></param>
        /// <param name="code">1为新进程绑定处方,不传或者其他是任意值为旧进程绑定订单处方</param>
        /// <returns></returns>
        public int BindPhonePres(string phone, long busiId,string code=null)
        {
            // Routing follows code as in SubmitEva: null uses the PCService mapping, any non-empty
            // value the PCService_new one, and pc!bindingBusiPres.action when the mapping is
            // empty; code is also sent in the body with phone and busiId.
            try
            {
                string url;
                string commandCode = "bindingBusiPres";
                string tmpUrl = GetTradeUrl(commandCode, code);
                if (string.IsNullOrEmpty(tmpUrl))
                {
                    url = base_url + "pc!bindingBusiPres.action";
                }
                else
                {
                    url = base_url + tmpUrl;

                }
                var param = new BindPhonePresParam();
                param.tokenId = token_id;
                param.phone = phone;
                param.busiId = busiId;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.code = code;

                Result<object> result = null;

                web_service.PostHttpData<BindPhonePresParam, Result<object>>(url,
                    param,
                    ref result,
                    60000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int GetDocFingerprint(string account, ref List<LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.GetDocFingerprintRsp> rsp)
        {
            // Posts a QueryDetail body, which already carries account and tokenId, and returns the
            // list of fingerprint records for that account.
            try
            {
                string url = base_url + "pc!getDocFingerprint.action";
                QueryDetail param = new QueryDetail();

                param.account = account;
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

                Result<List<LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.GetDocFingerprintRsp>> result = null;

                web_service.PostHttpData<QueryDetail, Result<List<LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.GetDocFingerprintRsp>>>(url,
                    param,
                    ref result,
                    60000);
                rsp = result.result;

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }


        public int PatrolAuthorize(PatrolAuthorizeReq req, ref PatrolAuthorizeRsp rsp)
        {
            // Stamps tokenId and the common fields onto the caller's req, so the caller's object
            // is changed; the type arguments are inferred from req and result.
            try
            {
                string url = base_url + "gzt!patrolAuthorize.action";
                req.tokenId = token_id;
                req.ver__ = version;
                req.flavor__ = flavor;
                req.serviceId__ = serviceId;
                Result<PatrolAuthorizeRsp> result = null;
                web_service.PostHttpData(url,req,
                    ref result,
                    60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int UploadPhoto(UploadPhotoReq req)
        {
            // Same stamping of the caller's req as PatrolAuthorize; the reply payload is ignored
            // and only the code is returned.
            try
            {
                string url = base_url + "gzt!uploadPCPhotograph.action";
                req.tokenId = token_id;
                req.ver__ = version;
                req.flavor__ = flavor;
                req.serviceId__ = serviceId;
                Result<object> result = null;
                web_service.PostHttpData(url, req,
                    ref result,
                    60000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        //health product
        public int SubmitOrder(SubmitOrderReq req,ref SubmitOrderRsp rsp)
        {
            // Modifies the caller's req with the token and common fields, then posts it to
            // hp!submitHealthOrder.ft; rsp receives the created order.
            try
            {
                string url = base_url + "hp!submitHealthOrder.ft";
                req.tokenId = token_id;
                req.ver__ = version;
                req.flavor__ = flavor;
                req.serviceId__ = serviceId;
                Result<SubmitOrderRsp> result = null;
                web_service.PostHttpData(
                    url, 
                    req,ref result, 
                    60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Body for SubmitOrder; CommonParam contributes ver__, flavor__ and serviceId__, and the
        /// other fields are set by the caller.
        /// </summary>
        [DataContract]
        public class SubmitOrderReq : CommonParam
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public string phone;
            [DataMember]
            public string addr;
            [DataMember]
            public int num;
            [DataMember]
            public long goodsId;
            [DataMember]
            public long id;
        }
        /// <summary>
        /// Order returned by SubmitOrder, filled by member name from the reply's JSON.
        /// </summary>
        [DataContract]
        public class SubmitOrderRsp
        {
            [DataMember]
            public long id;
            [DataMember]
            public string orderNumber;
            [DataMember]
            public double orderAmount;
            [DataMember]
            public string codeUrl;
            [DataMember]
            public double postAmount;
            [DataMember]
            public int total;
            [DataMember]
            public double price;
            [DataMember]
            public string phoneNum;
        }

        public int GetOssConf(ref OSSConf rsp)
        {
            // Posts only the common fields, without tokenId, and returns the storage configuration
            // from pc!getServerConfig.ft.
            try
            {
                CommonParam param = new CommonParam();
                string url = base_url + "pc!getServerConfig.ft";
                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                Result<OSSConf> result = null;
                web_service.PostHttpData(
                    url, 
                    param,ref result, 
                    60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Storage settings returned by GetOssConf, filled by member name from the reply.
        /// </summary>
        [DataContract]
        public class OSSConf
        {
            [DataMember]
            public string endpoint;
            [DataMember]
            public string bucketName;
            [DataMember]
            public string fileLocation;
            [DataMember]
            public string accessKeyId;
            [DataMember]
            public string accessKeySecret;
        }

        /// <summary>
        /// Body for GetTransactionRecord; that method never sets account, startTime or endTime, so
        /// they go out as null.
        /// </summary>
        [DataContract]
        public class GetTransactionRecordReq:CommonParam
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public string account;
            [DataMember]
            public string startTime;
            [DataMember]
            public string endTime;
            [DataMember]
            public int page;
            [DataMember]
            public int rows;
        }


        [DataContract]
        public class GetTransactionRecordItem
        {
            /// <summary>
            /// 订单id
            /// </summary>
            [DataMember]
            public long orderId { get; set; }
            /// <summary>
            /// 用户id
            /// </summary>
            [DataMember]
            public long userId { get; set; }
            /// <summary>
            /// 接收方手机
            /// </summary>
            [DataMember]
            public string receivedPhone { get; set; }
            /// <summary>
            /// 保健品名字
            /// </summary>
            [DataMember]
            public string commodityName { get; set; }

            /// <summary>
            /// 数量
            /// </summary>
            [DataMember]
            public int total { get; set; }
            /// <summary>
            /// 订单金额
            /// </summary>
            [DataMember]
            public double orderAmount { get; set; }
            /// <summary>
            /// 销售证账号（柜台绩效考核转账必传）
            /// </summary>
            [DataMember]
            public string clerkAccount { get; set; }
            /// <summary>
            /// 订单生成时间
            /// </summary>
            [DataMember]
            public string orderTime { get; set; }

            /// <summary>
            /// 收货地址（柜台绩效考核转账传输）
            /// </summary>
            [DataMember]
            public string receivedAddr { get; set; }
            /// <summary>
            /// 收货人（柜台绩效考核转账传输）
            /// </summary>
            [DataMember]
            public string receivedName { get; set; }
            

        }

        [DataContract]
        public class GetTransactionRecordRsp
        {
            //result的内容
            [DataMember]
            public List<GetTransactionRecordItem> result;
            //返回的行数，用于做分页
            [DataMember]
            public long num;
        }
        public int GetTransactionRecord(int page,int rows, ref GetTransactionRecordRsp result)
        {
            // Pages the store's health-product transactions; the envelope local is named req
            // although it holds the reply, and result receives its payload.
            try
            {
                string url = base_url + "hp!getTransactionRecord.ft";
                GetTransactionRecordReq param = new GetTransactionRecordReq();
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.page = page;
                param.rows = rows;

                Result<GetTransactionRecordRsp> req = null;
                web_service.PostHttpData(url,param, ref req, 60000);
                result = req.result;
                return Convert.ToInt32(req.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Body for SaveWaiterBinding; inherits the common version fields from CommonParam.
        /// </summary>
        [DataContract]
        public class SaveWaiterBindingReq : CommonParam
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public long orderId;
            [DataMember]
            public string account;
        }
        public int SaveWaiterBinding(long orderId,string account)
        {
            // Sends orderId and account with the token and common fields; only the code is
            // returned.
            try
            {
                string url = base_url + "hp!saveWaiterBinding.ft";

                var param = new SaveWaiterBindingReq();
                param.account = account;
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.orderId = orderId;

                Result<object> result = null;

                web_service.PostHttpData(url,param, ref result, 60000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int GetHealthClassify(ref List<GetHealthClassifyRsp> result)
        {
            // Returns the health-product classification list; a null payload is passed back as
            // null.
            try
            {
                string url = base_url + "hp!getHealthClassify.ft";
                GetHealthClassifyReq param = new GetHealthClassifyReq();
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

               Result<List<GetHealthClassifyRsp>> req = null;
                web_service.PostHttpData(url,param, ref req, 60000);
                result = req.result;
                return Convert.ToInt32(req.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }
        public int GetHealthGoodsList(long id ,int page, int rows, ref GetHealthGoodsListRsp result)
        {
            // Forwards id, page and rows unchanged with the token and common fields; result gets
            // the page payload.
            try
            {
                string url = base_url + "hp!getHealthGoodsList.ft";
                GetHealthGoodsListReq param = new GetHealthGoodsListReq();
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.page = page;
                param.rows = rows;
                param.id = id;
                Result<GetHealthGoodsListRsp> req = null;
                web_service.PostHttpData(url, param, ref req, 60000);
                result = req.result;
                return Convert.ToInt32(req.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }
        public int GetHealthGoodsDetails(long goodsId, ref GetHealthGoodsDetailsRsp result)
        {
            // Fetches one goods entry by goodsId; the reply payload is handed back unchanged.
            try
            {
                string url = base_url + "hp!getHealthGoodsDetails.ft";
                GetHealthGoodsDetails param = new GetHealthGoodsDetails();
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.goodsId = goodsId;
                Result<GetHealthGoodsDetailsRsp> req = null;
                web_service.PostHttpData(url, param, ref req, 60000);
                result = req.result;
                return Convert.ToInt32(req.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }
        /*
         * files: 字典索引表为form item 的name,
         *      eg: name ="idcard_image_back"
         * */
        public int UploadIDCardPhotoNew(NameValueCollection files,NameValueCollection parameters, int timeOut = 120000)
        {
            // Builds the whole multipart body in memory, then sends it in one write: file parts
            // first, then text fields, then the closing delimiter. timeOut defaults to 120
            // seconds, twice the 60 used by the JSON calls.
            try
            {
                // Adds to the caller's collection, so it is changed; passing the same collection
                // twice appends second values under these keys, and NameValueCollection then
                // returns them joined by commas, for example "a,a".
                parameters.Add("flavor__", flavor);
                parameters.Add("serviceId__", serviceId);
                parameters.Add("tokenId", token_id);
                parameters.Add("ver__", version);
                // os__ is a fixed literal, and macId__ is read from the shared cache at call time.
                parameters.Add("os__", "Windows");
                parameters.Add("macId__", LORVETRO.Trade.RequestCachData.Instance.MacId);
                string url = base_url+ "hp!uploadIDCardPhotoNew.ft";
                // Boundary built from the current tick count in hex, so it changes with the clock;
                // a tick count of 255 would give "---------------ff".
                string boundary = "---------------" + DateTime.Now.Ticks.ToString("x");
                // Delimiter written before each file part: two dashes, the boundary, then CRLF.
                byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("--" + boundary + "\r\n");
                // Closing delimiter: CRLF, two dashes, the boundary and two more dashes, written
                // once after all parts.
                byte[] endbytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");
                // Buffering the body first lets ContentLength be set to its exact size before the
                // request stream is opened.
                MemoryStream postDataStream = new MemoryStream();
                HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(url);
                webrequest.Method = "POST";
                webrequest.Timeout = timeOut;
                webrequest.ContentType = "multipart/form-data; boundary=" + boundary;
                // files maps form-field names to local file paths, and each entry becomes one
                // part.
                foreach (var key in files.AllKeys)
                {

                    // A path that cannot be opened throws here, before anything is sent, and the
                    // method returns -1; the using block closes the file after its bytes are
                    // copied.
                    using (var ms = new FileStream(files[key], FileMode.Open))
                    {


                        postDataStream.Write(boundarybytes, 0, boundarybytes.Length);
                        // The filename header carries the path string exactly as it appears in
                        // files.
                        string formitem = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n", key, files[key]);
                        byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                        postDataStream.Write(formitembytes, 0, formitembytes.Length);
                        byte[] buffer = new byte[1024];
                        int bytesRead = 0;
                        // Copies the file in 1 KB chunks until Read returns 0, so a file of any
                        // size is appended whole.
                        while ((bytesRead = ms.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            postDataStream.Write(buffer, 0, bytesRead);
                        }

                        // CRLF after the file bytes ends this part's content before the next
                        // delimiter.
                        byte[] lineEndings = System.Text.Encoding.ASCII.GetBytes("\r\n");
                        postDataStream.Write(lineEndings, 0, lineEndings.Length);
                    }
                }

                // The template starts with its own CRLF and delimiter, so text fields are not
                // preceded by boundarybytes.
                const string stringKeyHeader = "\r\n--" + "{0}" +
                              "\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}";

                // For each key the template is filled with the boundary, the key and its value,
                // then encoded as UTF-8; for a key added twice the value is the comma-joined
                // string.
                foreach (byte[] formitembytes in from key in parameters.Keys.Cast<string>()
                                                 select string.Format(stringKeyHeader, boundary, key, parameters[key]) into formitem
                                                 select System.Text.Encoding.UTF8.GetBytes(formitem))
                {
                    postDataStream.Write(formitembytes, 0, formitembytes.Length);
                }

               
                // Written last, after every file part and text field.
                postDataStream.Write(endbytes, 0, endbytes.Length);
                // Exact buffered size, set before GetRequestStream because HttpWebRequest does not
                // accept ContentLength once the stream is open.
                webrequest.ContentLength = postDataStream.Length;

                // write multipart form data to request stream
                Stream webrequeststream = webrequest.GetRequestStream();
                // Rewind, because writing left the position at the end and Read would copy
                // nothing.
                postDataStream.Position = 0;
                byte[] formData = new byte[postDataStream.Length];
                postDataStream.Read(formData, 0, formData.Length);
                postDataStream.Close();

                // send the request
                webrequeststream.Write(formData, 0, formData.Length);
                // Closing the request stream completes the body before GetResponse is called.
                webrequeststream.Close();

                // serialize the Web response to a string
                HttpWebResponse webresponse = (HttpWebResponse)webrequest.GetResponse();

                int code = 0;
                using (StreamReader sr = new StreamReader(webresponse.GetResponseStream(), Encoding.GetEncoding("utf-8")))
                {
                    string ret = sr.ReadToEnd();
                    System.Web.Script.Serialization.JavaScriptSerializer js;
                    js = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // Parsed directly as Result<object>; unlike PostHttpData there is no list of
                    // codes that skip the result, and the serializer keeps its default length
                    // limit.
                    var result = js.Deserialize<Result<object>>(ret);

                    code = Convert.ToInt32(result.resultCode);
                }
                webresponse.Close();
                // Releases the request after the reply has been read and the response closed.
                webrequest.Abort();
                return code;
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class AdStatitem
        {
            [DataMember]
            public long adId;
            [DataMember]
            public int playNum;
            [DataMember]
            public int groupId;
        }

        /// <summary>
        /// Body for AdStat: only tokenId and the list, without ver__, flavor__ or serviceId__.
        /// </summary>
        [DataContract]
        public class AdStatReq
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public List<AdStatitem> adInfos;
        }
        public int AdStat(List<AdStatitem> adInfos)
        {
            // Reports ad play counts to a server whose base comes from the AdStatServer config key
            // instead of base_url.
            try
            {
                
                string url;
                url = AppConfigSetting.GetValue("AdStatServer");
                // A missing or empty setting throws ArgumentNullException, caught below, so the
                // method logs it and returns -1 without a request.
                if (string.IsNullOrEmpty(url))
                    throw new ArgumentNullException("AdStatServer is null");
                // Appended directly, so the configured value must end with a separator.
                url += "adSum/ad/sum";
                var param = new AdStatReq()
                {
                    tokenId = token_id,
                    adInfos=adInfos
                };
                Type t = param.GetType();
                Result<object> info = null;
                 web_service.PostHttpData(url, param, ref info, 60000);
                return Convert.ToInt32(info.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class FenrelioUserVerifyReq : CommonParam
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public string phone;
        }
        public int FenrelioUserVerify(string phone)
        {
            // Sends the phone number with the token and common fields to pc!userVerification.ft;
            // only the code is returned.
            try
            {
                string url = base_url + "pc!userVerification.ft";

                var param = new FenrelioUserVerifyReq();
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.phone = phone;

                Result<object> result = null;

                web_service.PostHttpData(url,param, ref result, 60000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class GetDoctorVariableReq : CommonParam {

            [DataMember]
            public int type;

            [DataMember]
            public string tokenId;
            [DataMember]
            public string docSource;
            [DataMember]
            public string storeId;
        }
        [DataContract]
        public class DoctorVariable {
            [DataMember]
            public string account;

            [DataMember]
            public int busiCount;

            [DataMember]
            public float grade;
        }

        [Obsolete()]
        public int GetDoctorVariable(int type, ref List<DoctorVariable> dInfos)
        {
            return 0;
        }
        [DataContract]
        public class SaveDispensingReq : CommonParam
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public long busiId;
            [DataMember]
            public string dispensingName;
            /// <summary>
            /// 1
            /// </summary>
            [DataMember]
            public string code;
        }
        /// <summary>
        /// 获取配药情况
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="dispensingName"></param>
        /// <param name="code">1是增加老进程的机自定义参数</param>
        /// <returns></returns>
        public int SaveDispenser(long busiId, string dispensingName,string code=null)
        {
            // Saves the dispenser name for busiId. Routing follows code as elsewhere: null asks
            // for the PCService mapping, a non-empty value for PCService_new, and
            // pc!saveDispensing.ft when the mapping is empty; code is also sent in the body.
            try
            {
                string commandCode = "saveDispensing";
                string tmpUrl =GetTradeUrl(commandCode,code);
                string url;
                if (string.IsNullOrEmpty(tmpUrl))
                {
                    url = base_url + "pc!saveDispensing.ft";
                }
                else
                {
                    url = base_url + tmpUrl;
                }
                var param = new SaveDispensingReq();
                param.tokenId = token_id;
                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.busiId = busiId;
                param.dispensingName = dispensingName;
                param.code = code;
                Result<object> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class DiseaseClassifyReq : CommonParam
        {
            [DataMember]
            public string tokenId;
        }
        /// <summary>
        /// Disease category from the server that also notifies bound views when TheVisible changes;
        /// TheVisible has no DataMember and starts true, so it is a client-side flag.
        /// </summary>
        [DataContract]
        public class DiseaseClassify:INotifyPropertyChanged
        {
            [DataMember]
            public int id { get; set; }
            [DataMember]
            public string name { get; set; }
            [DataMember]
            public string remark { get; set; }
            [DataMember]
            public int weight { get; set; }
            private bool theVisible=true;

            public bool TheVisible
            {
                get { return theVisible; }
                // Raises PropertyChanged on every set, even when the value does not change.
                set { theVisible = value;
                Notify("TheVisible");
                }
            }
            [DataMember]
            public List<DradaRio.DoctorInfo> Doctors { get; set; }
            /// <summary>
            /// 绘制界面通知
            /// </summary>
            /// <param name="proname"></param>
            protected void Notify(string proname)
            {
                // Raises only when at least one handler is attached.
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(proname));
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }
        public int GetDiseaseClassify(ref List<DiseaseClassify> rsp)
        {
            // Returns the disease categories; each may carry its own Doctors list exactly as the
            // server sends it.
            try
            {
                string url = base_url + "pc!getDiseaseClassify.ft";
                DiseaseClassifyReq param = new DiseaseClassifyReq();
                param.tokenId = token_id;
                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                Result<List<DiseaseClassify>> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class GetClassifiedDoctorsReq :CommonParam
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public long id;
        }
        [DataContract]
        public class ClassifiedDoctor
        {
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public int status { get; set; }
            [DataMember]
            public int queueCount { get; set; }
            [DataMember]
            public long hospitalId { get; set; }
            [DataMember]
            public string dispatchAddr { get; set; }
        }

        public int GetClassifiedDoctors(long id, ref List<ClassifiedDoctor> rsp)
        {
            // Returns the doctors of category id, and unlike most methods checks itself for a
            // missing reply.
            try
            {
                string url = base_url + "pc!getClassifiedDoctors.ft";
                GetClassifiedDoctorsReq param = new GetClassifiedDoctorsReq();
                param.tokenId = token_id;
                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.id = id;
                Result<List<ClassifiedDoctor>> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                // A null envelope returns -1 directly and leaves rsp as the caller passed it, the
                // same outcome the other methods reach through their catch.
                if (result == null)
                    return -1;
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class SaveIdentityCardReq : CommonParam
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public long busiId;
            [DataMember]
            public string idCard;
            [DataMember]
            public string phone;
        }
        [DataContract]
        public class SaveIdentityCardRsp
        {
            [DataMember]
            public string name;
            [DataMember]
            public string idCard;
            [DataMember]
            public string phoneNum;
        }
        public int SaveIdentityCard(long busiId,string idCard,string phone, ref SaveIdentityCardRsp rsp)
        {
            // Sends busiId, ID card number and phone to ins!saveIdentityCard.ft and hands back the
            // name, card and phone from the reply.
            try
            {
                string url = base_url + "ins!saveIdentityCard.ft";
                SaveIdentityCardReq param = new SaveIdentityCardReq();
                param.tokenId = token_id;
                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.busiId = busiId;
                param.idCard = idCard;
                param.phone = phone;
                Result<SaveIdentityCardRsp> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class GetInsuranceAdviserReq : CommonParam
        {
            [DataMember]
            public string tokenId;
        }
        [DataContract]
        public class InsuranceAdviser
        {
            [DataMember]
            public string avatar { get; set; }
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public string name { get; set; }
            [DataMember]
            public string company { get; set; }
            [DataMember]
            public string title { get; set; }
            [DataMember]
            public string profile { get; set; }
            [DataMember]
            public int status { get; set; }
            [DataMember]
            public int queueCount;
            [DataMember]
            public string InsuranceAdviserTitle { get; set; }//保险专家身份
        }
        public int GetInsuranceAdviser(ref List<InsuranceAdviser> rsp) {
            // Returns the list of insurance advisers; the token and common fields are sent.
            try
            {
                string url = base_url + "ins!getInsuranceAdviser.ft";
                GetInsuranceAdviserReq param = new GetInsuranceAdviserReq();
                param.tokenId = token_id;
                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                Result<List<InsuranceAdviser>> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class GetInsAdviserStatusReq : CommonParam
        {
            [DataMember]
            public string tokenId;
        }

        [DataContract]
        public class InsAdviserStatus
        {
            [DataMember]
            public string account;
            [DataMember]
            public int status;
            [DataMember]
            public int queueCount;
        }
        public int GetInsAdviserStatus(ref List<InsAdviserStatus> rsp) {
            // Posts a GetInsuranceAdviserReq, the same body as GetInsuranceAdviser, to the status
            // path and reads the shorter InsAdviserStatus records.
            try
            {
                string url = base_url + "ins!getInsAdviserStatus.ft";
                GetInsuranceAdviserReq param = new GetInsuranceAdviserReq();
                param.tokenId = token_id;
                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                Result<List<InsAdviserStatus>> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }

        }

        [DataContract]
        public class SaveFenrelioUserPhoneReq : CommonParam
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public long busiId;
            [DataMember]
            public string phoneNum;
        }
        public int SaveFenrelioUserPhone(long busiId,string phoneNum)
        {
            // Saves a phone number for busiId; only the code is returned.
            try
            {
                string url = base_url + "pc!saveUserPhoneNumber.ft";
                SaveFenrelioUserPhoneReq param = new SaveFenrelioUserPhoneReq();
                param.tokenId = token_id;
                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.busiId = busiId;
                param.phoneNum = phoneNum;
                Result<object> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class SaveSIQuestionnaireReq : CommonParam
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public long busiId;
            [DataMember]
            public string phone;
            [DataMember]
            public string idCard;
            [DataMember]
            public string answer1;
            [DataMember]
            public string answer2;
            [DataMember]
            public string answer3;

        }
        public int SaveSIQuestionnaire(long busiId,string phone,string idCard,string a1,string a2,string a3)
        {
            // a1, a2 and a3 are sent as answer1, answer2 and answer3 in that order, with busiId,
            // phone and ID card; the path has no suffix.
            try
            {
                string url = base_url + "pc!saveSunQuestionnaire";
                SaveSIQuestionnaireReq param = new SaveSIQuestionnaireReq();
                param.tokenId = token_id;
                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.busiId = busiId;
                param.phone = phone;
                param.idCard = idCard;
                param.answer1 = a1;
                param.answer2 = a2;
                param.answer3 = a3;
                Result<object> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class BindingWxBusinessReq : CommonParam
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public long busiId;
            [DataMember]
            public string openId;

        }
        public int BindingWxBusiness(long busiId, string openId)
        {
            // Links busiId with openId; only the code is returned.
            try
            {
                string url = base_url + "pc!BandingWxBusinessParam";
                BindingWxBusinessReq param = new BindingWxBusinessReq();
                param.tokenId = token_id;
                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                param.busiId = busiId;
                param.openId = openId;
                Result<object> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }
        [DataContract]
        public class GetDoctorsDetailReq
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public List<string> accounts;
        }
        [Obsolete()]
        public int GetDoctorsDetail(List<string> accounts, ref List<DradaRio.DoctorInfo> rsp)
        {
            // Sends only tokenId and the accounts list, without the common fields, and returns the
            // doctor list.
            try
            {
                string url = base_url + "pc!getDoctorDetail";
                GetDoctorsDetailReq param = new GetDoctorsDetailReq();
                param.tokenId = token_id;
                param.accounts = accounts;
                Result<List<DradaRio.DoctorInfo>> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public class GetOnlineDoctorParam
        {
            [DataMember]
            public string tokenId { get; set; }
            [DataMember]
            public int type { get; set; }
        }
        /// <summary>
        /// 获取名医列表
        /// </summary>
        //1、名医在线问诊获取医生列表接口
        //type = 0 获取所有医生
        //type = 1 获取频道名医
        //type = 2 获取私人名医
        //type = 3 获取直播名医
        //type = 4 获取抢答名医
        public int GetFamousDoctors(ref List<DradaRio.FamousDoctor> rsp)
        {
            // Posts no body object: JavaScriptSerializer turns null into the text null, so no
            // token is sent.
            try
            {
                string url = base_url + "pay!getAllPayDoctor";
                Result<List<DradaRio.FamousDoctor>> result = null;
                web_service.PostHttpData<object, Result<List<DradaRio.FamousDoctor>>>(url, null, ref result, 60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class GetReservesReq
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public int page;
            [DataMember]
            public string account;
        }

        [DataContract]
        public class ScheduleItem
        {
            [DataMember]
            public string schedulingTime { get; set; }
            [DataMember]
            public string week { get; set; }
            [DataMember]
            public int mssn { get; set; }
            [DataMember]
            public int assn { get; set; }
            [DataMember]
            public string scheduleStatus { get; set; }
        }
        /// <summary>
        /// 获取预约数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="account"></param>
        /// <param name="rsp"></param>
        /// <returns></returns>
        public int GetSchedules(int page, string account, ref List<ScheduleItem> rsp)
        {
            // Sends token, page and doctor account without the common fields and returns that
            // doctor's schedule entries.
            try
            {
                string url = base_url + "pay!getPayDoctorScheduling";
                GetReservesReq param = new GetReservesReq();
                param.tokenId = token_id;
                param.page = page;
                param.account = account;
                Result<List<ScheduleItem>> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        [DataContract]
        public class SubmitReserveConsultOrderReq
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public string appointTime;
            [DataMember]
            public string timeSlot;
            [DataMember]
            public string phoneNum;
            [DataMember]
            public string account;
        }
        [DataContract]
        public class SubmitReserveConsultOrderRsp
        {
            /// <summary>
            /// 订单id
            /// </summary>
            [DataMember]
            public long id { get; set; }
            /// <summary>
            /// 对应号源id
            /// </summary>
            [DataMember]
            public long scheduleId { get; set; }
            /// <summary>
            /// 手机号
            /// </summary>
            [DataMember]
            public string phone { get; set; }
            /// <summary>
            /// 订单价格
            /// </summary>
            [DataMember]
            public float price { get; set; }
            /// <summary>
            /// 订单号
            /// </summary>
            [DataMember]
            public string transNo { get; set; }
            /// <summary>
            /// 预约日期
            /// </summary>
            [DataMember]
            public string apptDate { get; set; }
            /// <summary>
            /// 支付url
            /// </summary>
            [DataMember]
            public string codeUrl { get; set; }
        }
        /// <summary>
        /// 预约下单
        /// </summary>
        /// <param name="appointTime"></param>
        /// <param name="timeSlot"></param>
        /// <param name="phoneNum"></param>
        /// <param name="account"></param>
        /// <param name="rsp"></param>
        /// <returns></returns>
        public int SubmitReserveConsultOrder(string appointTime,string timeSlot,string phoneNum,string account,ref SubmitReserveConsultOrderRsp rsp)
        {
            // Creates a booking order from date, time slot, phone and doctor account, without the
            // common fields; rsp carries the order, including its payment link.
            try
            {
                string url = base_url + "pay!submitConsultOrder";
                SubmitReserveConsultOrderReq param = new SubmitReserveConsultOrderReq();
                param.tokenId = token_id;
                param.appointTime = appointTime;
                param.timeSlot = timeSlot;
                param.phoneNum = phoneNum;
                param.account = account;
                Result<SubmitReserveConsultOrderRsp> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }
        [DataContract]
        public class PrepareConsultReq
        {
            [DataMember]
            public string tokenId;
            [DataMember]
            public string phoneNum;
            [DataMember]
            public string account;
        }
        [DataContract]
        public class PrepareConsultRsp
        {
            [DataMember]
            public long id { get; set; }
            [DataMember]
            public long scheduleId { get; set; }
            [DataMember]
            public int scheduleHour { get; set; }
            [DataMember]
            public string phone { get; set; }
            [DataMember]
            public string docAcct { get; set; }
            /// <summary>
            /// 预约日期
            /// </summary>
            [DataMember]
            public string apptDate { get; set; }
        }
        /// <summary>
        /// 医生预约入口
        /// </summary>
        /// <param name="phoneNum"></param>
        /// <param name="account"></param>
        /// <param name="rsp"></param>
        /// <returns></returns>
        public int PrepareConsult(string phoneNum, string account, ref PrepareConsultRsp rsp)
        {
            // Sends phone and doctor account without the common fields and returns the booking
            // data the server reports for them.
            try
            {
                string url = base_url + "pay!prepareConsultation";
                PrepareConsultReq param = new PrepareConsultReq();
                param.tokenId = token_id;
                param.phoneNum = phoneNum;
                param.account = account;
                Result<PrepareConsultRsp> result = null;
                web_service.PostHttpData(url,param,ref result, 60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }

        public int GetOnlineFamouseDoctors(ref List<OnlineDoctorInfo> rsp)
        {
            // Posts a null body like GetFamousDoctors and returns the online doctor list.
            try
            {
                string url = base_url + "pay!getOnlineDoctor";
                Result<List<OnlineDoctorInfo>> result = null;
                web_service.PostHttpData<object, Result<List<OnlineDoctorInfo>>>(url, null, ref result, 60000);
                rsp = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                return -1;
            }
        }
        /// <summary>
        /// JsonProperty attributes belong to Newtonsoft.Json, while PostHttpData serializes with
        /// JavaScriptSerializer, which goes by member names; here those names already equal the
        /// attribute values.
        /// </summary>
        public class GetDoctorAccountReq:CommonParam
        {
           
            [JsonProperty("tokenId")]
            public string tokenId;
            /// <summary>
            /// 使用机构医生id 即使用RemoteDoctor.docAccount
            /// </summary>
            [JsonProperty("doctorId")]
            public string doctorId;
        }
        /// <summary>
        /// Doctor account payload from tj!getDoctorAccount; member names, not the JsonProperty
        /// attributes, decide which JSON keys fill it.
        /// </summary>
        public class GetAccount
        {
            /// <summary>
            /// 医生账号(即判断医生是否和账号有绑定关系)
            /// </summary>
            [JsonProperty("account")]
            public string account;
            /// <summary>
            /// 头像
            /// </summary>
            [JsonProperty("avatar")]
            public string avatar { get; set; }

            /// <summary>
            /// 问诊次数
            /// </summary>
            [JsonProperty("busiCount")]
            public long busiCount { get; set; }

            /// <summary>
            /// 姓名
            /// </summary>
            [JsonProperty("fullName")]
            public string fullName { get; set; }

            /// <summary>
            /// 科室Id
            /// </summary>
            [JsonProperty("dpmtId")]
            public long dpmtId { get; set; }

            /// <summary>
            /// 科室名
            /// </summary>
            [JsonProperty("dpmtName")]
            public string dpmtName { get; set; }


            /// <summary>
            /// 上级科室Id
            /// </summary>
            [JsonProperty("supDpmtId")]
            public long supDpmtId { get; set; }

            /// <summary>
            /// 上级科室
            /// </summary>
            [JsonProperty("supDpmtName")]
            public string supDpmtName { get; set; }
            /// <summary>
            /// 评分
            /// </summary>
            [JsonProperty("grade")]
            public string grade { get; set; }

            /// <summary>
            /// 职称
            /// </summary>
            [JsonProperty("profession")]
            public string profession { get; set; }

            /// <summary>
            /// 简介
            /// </summary>
            [JsonProperty("profile")]
            public string profile { get; set; }

            /// <summary>
            /// 状态
            /// </summary>
            [JsonProperty("status")]
            public long status { get; set; }


            [JsonProperty("titleId")]
            public int titleId { get; set; }

            /// <summary>
            /// 医院职称
            /// </summary>
            [JsonProperty("title")]
            public string title { get; set; }

            /// <summary>
            /// 1、医师2、专业医师3、全科医师
            /// </summary>
            [JsonProperty("type")]
            public int type { get; set; }

            /// <summary>
            /// 对应医院Id
            /// </summary>
            [JsonProperty("hospitalId")]
            public long hospitalId { get; set; }

            /// <summary>
            /// 资格证图片url
            /// </summary>
            [JsonProperty("regPic")]
            public string regPic { get; set; }

            /// <summary>
            /// 问诊数量
            /// </summary>
            [JsonProperty("queueCount")]
            public int queueCount { get; set; }

            /// <summary>
            /// 医生姓名
            /// </summary>
            [JsonProperty("cnName")]
            public string cnName { get; set; }

            /// <summary>
            /// 科室地址
            /// </summary>
            [JsonProperty("dispatchAddr")]
            public string dispatchAddr { get; set; }

            /// <summary>
            /// 医生分配类别
            /// </summary>
            [JsonProperty("showType")]
            public int showType { get; set; }

            /// <summary>
            /// 科室id集合
            /// </summary>
            [JsonProperty("classifyIds")]
            public List<int> classifyIds { get; set; }

            [JsonProperty("InsuranceCompany")]
            public string InsuranceCompany { get; set; }

            /// <summary>
            /// 是否是机构医生
            /// true false
            /// </summary>
            [JsonProperty("BramedexConsult")]
            public bool BramedexConsult { get; set; }

            [JsonProperty("scheduFee")]
            public float scheduFee { get; set; }
        }

        public int GetDoctorAccount(string doctorId, ref GetAccount account)
        {
            // Unlike most methods the envelope starts as an empty Result, so if the post never
            // assigns it, account gets that object's default payload and its default resultCode is
            // converted instead of a null reference throwing.
            Result<GetAccount> result = new Result<GetAccount>();
            try
            {
                string url = base_url + "tj!getDoctorAccount";
                GetDoctorAccountReq param = new GetDoctorAccountReq();
                param.doctorId = doctorId;
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;
                web_service.PostHttpData(url, param, ref result, 60000);
                account = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                // Log line prefixed with the path so failures of this call can be told apart.
                App.OSSLog.Info("tj!getDoctorAccount "+e.ToString());
                return -1;
            }
        }
        /// <summary>
        /// Body for GetTJStoreId: token plus the common fields.
        /// </summary>
        public class GetTJStoreReq : CommonParam
        {
            [JsonProperty("tokenId")]
            public string tokenId;
        }
        public class storeID
        {
            /// <summary>
            /// 组织ID
            /// </summary>
            [JsonProperty("orgId")]
            public string orgId;
        }
        /// <summary>
        /// 获取机构ID
        /// </summary>
        /// <returns></returns>
        public int GetTJStoreId(ref storeID orgId)
        {
            // Returns the organization id wrapper; as in GetDoctorAccount the envelope is created
            // up front, so a post that never assigns it reads as an empty result.
            try
            {
                string url = base_url + "tj!getTJStoreId";
                GetTJStoreReq param = new GetTJStoreReq();
                param.tokenId = token_id;

                param.ver__ = version;
                param.flavor__ = flavor;
                param.serviceId__ = serviceId;

                Result<storeID> result = new Result<storeID>();

                web_service.PostHttpData(url, param, ref result, 60000);
                orgId = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                App.OSSLog.Info("tj!getTJStoreId "+e.ToString());
                return -1;
            }
        }
    }
}
