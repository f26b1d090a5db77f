using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.YiBaoService.Entries;
using System;

namespace DradaRio.Service
{
    public class YiBaoService
    {
        private static YiBaoService instance;
        private static object SyncRoot = new Object();
        public const string SERVICE_NAME = "YiBaoService";
        public static YiBaoService Instance
        {
            get
            {
                // Creation happens while SyncRoot is held, so every caller gets the same instance.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange<YiBaoService>(ref instance, new YiBaoService(), null);
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// 调用服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="commondName"></param>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <returns></returns>
        public int CallService<T>(string commondName, IRequestEntry req, ref LORVETRO.Trade.YiBaoService.Entries.Result<T> rsp)
        {
            try
            {
                // Returns a nonzero ExcTrade code unchanged, -1002 when rsp comes back null, and
                // rsp.resultCode otherwise, logging it when nonzero. Any exception gives -1001.
                var ret = (TradeIocFactory.GetTradeServiceInstance(false)
                    as ITradeInterface).ExcTrade(SERVICE_NAME, commondName, req, ref rsp);
                if (ret != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("{0} {1} rcode={2}", SERVICE_NAME, commondName, ret), PelveNoTypeEnum.TRACE);

                    return ret;
                }

                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog("YiBaoService " + commondName + " rsp == null", PelveNoTypeEnum.TRACE);

                    return -1002;
                }

                if (rsp.resultCode != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("{0} {1} rsp.resultCode={2} rsp.msg={3}",
                                    SERVICE_NAME, commondName, rsp.resultCode, rsp.msg),
                                    PelveNoTypeEnum.TRACE);
                    return rsp.resultCode;
                }
                else
                {
                    return rsp.resultCode;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("YiBaoService " + commondName + " 异常", ex, PelveNoTypeEnum.TRACE);

                return -1001;
            }
        }
        /// <summary>
        /// 获取国药端医生状态
        /// </summary>
        /// <param name="commondCode"></param>
        /// <param name="req"></param>
        /// <returns></returns>
        public int GetDocrotStatus<Dcotor>(string commondCode, GetDoctorsReq req, ref GetYibaoHospitalDoctorsData<Dcotor> yibaoData,ref string errorMsg)
        {
            // The interface is fetched outside the try. If the cast yields null, the ExcTrade call
            // below throws inside the try and the method returns -10001.
            var tradeIface = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            LORVETRO.Trade.YiBaoService.Entries.Result<GetYibaoHospitalDoctorsData<Dcotor>> rsp = new LORVETRO.Trade.YiBaoService.Entries.Result<GetYibaoHospitalDoctorsData<Dcotor>>();
            try
            {
                // The return value of ExcTrade is discarded, so the outcome depends only on rsp.
                tradeIface.ExcTrade<GetDoctorsReq, LORVETRO.Trade.YiBaoService.Entries.Result<GetYibaoHospitalDoctorsData<Dcotor>>>(
                    SERVICE_NAME, commondCode,
                    req, ref rsp);

                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog("YiBaoService " + commondCode + " rsp == null", PelveNoTypeEnum.TRACE);

                    return -10002;
                }
                // errorMsg is set whenever rsp exists, even when resultCode is 0.
                errorMsg = rsp.msg;
                // When the result is null, yibaoData and the shared hospitalCode keep their
                // previous values.
                if (rsp.result != null)
                {
                    yibaoData = rsp.result;
                    DradaRio.Business.ConsultBusinessDmn.Instance.hospitalCode = rsp.result.fixmedinsCode;
                }



                // The service's resultCode is returned as is, for callers to compare with 0.
                return rsp.resultCode;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("APPMWebService GetOnlineDoctorStatus ", ex, PelveNoTypeEnum.TRACE);

                return -10001;
            }
        }
        /// <summary>
        /// 获取处方签审状态
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public int GetYiBaoPrescriptionCheckData(long busiId, ref SearchPicRsp res)
        {
           

            try
            {
                // presId carries busiId unchanged.
                var req = new YiBaoShowRecipeParam();
                req.presId = busiId;

                var rsp = new LORVETRO.Trade.YiBaoService.Entries.Result<SearchPicRsp>();
                var ret = CallService("YiBaoShowRecipe", req, ref rsp);
                // res is written only on success and then takes rsp.result, which may be null. On
                // failure the caller's value is left as it was.
                if (ret == 0)
                {
                    res = rsp.result;

                }
                return ret;
            }
            catch (Exception ex)
            {
                // CallService already turns its own exceptions into -1001, so -1 comes only from
                // the steps around that call.
                PelveNo.Instance.WriteLog(ex.ToString(), PelveNoTypeEnum.TRACE);

                return -1;
            }
        }
        /// <summary>
        /// 获取待签审处方列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="rowCnt"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public int GetYiBaoShowWaitPresList(int pageIndex, int rowCnt, ref YiBaoWaitPresListData res)
        {
            try
            {

                var req = new GetYiBaoShowWaitPresListParam();
                long id;
                // If StoreId is not a valid long, TryParse leaves id at 0 and the request goes out
                // with storeId 0.
                long.TryParse(Store.StoreInfoDmn.Instance.StoreId, out id);
                req.storeId = id;
                // page and rows are passed through without any range check.
                req.page = pageIndex;
                req.rows = rowCnt;

                var rsp = new LORVETRO.Trade.YiBaoService.Entries.Result<YiBaoWaitPresListData>();
                var ret = CallService("YiBaoShowWaitPresList", req, ref rsp);
                if (ret == 0)
                {
                    res = rsp.result;

                }
                return ret;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex.ToString(), PelveNoTypeEnum.TRACE);

                return -1;
            }
        }
    }
}
