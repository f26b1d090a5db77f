/*
 * Loads third-party prescription records for a store and turns them into RecommendDrugItem rows
 * for the record views. GetRecords builds a request for one page of six rows, calls the trade
 * service through GetCBusiList, maps the reply with RecordListToDrugItemList and sets the page
 * total from the reply's count. The query type and dates are kept in fields, so GetPageRecords can
 * repeat the same query for whatever CurrentPage is, using the store ID cached in RequestCachData.
 * GetPrescriptionUrl only hands the chosen record's URL and ID to the
 * ThirdPartyPrescriptionBusinessDmn singleton.
 */
using SyreTia.Log;
using LORVETRO.Trade;
using LORVETRO.Trade.ThirdPartyPrescription.Entries;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.UI.View.Mode;
using LORVETRO.Trade.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.APP.IocFactory;
using LORVETRO.Trade.Imp;
using DradaRio.Business;

namespace JalriNix.ViewModel
{
    public class ThirdPartyRecordManager : BasePrescriptionRecord
    {
        /// <summary>
        /// Query state from the last GetRecords call; startDate and endDate stay null until it
        /// runs.
        /// </summary>
        public string type = "0";
        public string startDate;
        public string endDate;

        public override void Init()
        {
            base.Init();
        }

        #region GetRecords
        /// <summary>
        /// 获取记录
        /// </summary>
        /// <param name="pairs">type=类型，storeId=门店编号</param>
        public  override void GetRecords(Dictionary<string, string> pairs)
        {
           // All four keys (type, storeId, StartDate, EndDate) must be present, because the
           // dictionary indexer throws on a missing one. Note that the date keys differ in case
           // from the request fields.
           GetCBusiListParam req = new GetCBusiListParam();
           req.type = type = pairs["type"];
           req.page = CurrentPage.ToString();
           // The server does the paging: rows is fixed at 6, the same size used for TotalPage
           // below.
           req.rows = 6.ToString();
           req.storeId = pairs["storeId"];
           req.startTime = startDate = pairs["StartDate"];
           req.endTime = endDate = pairs["EndDate"];
 
           // Lists are emptied and TotalPage is reset to 1 before the request, so a failed call
           // leaves an empty first page.
           Records.Clear();
           PageRecords.Clear();
           TotalPage = 1;
           GetCBusiListData rec = new GetCBusiListData();
           if (this.GetCBusiList(req, ref rec))
           {
               List<RecommendDrugItem> items = new List<RecommendDrugItem>();
               items = RecordListToDrugItemList(rec);
               if (items != null && items.Count > 0)
               {
                   // Records is replaced by a new collection rather than refilled. A null or empty
                   // mapping keeps the cleared one.
                   Records = new ObservableCollection<RecommendDrugItem>(items);
               }
           }
           else
               return;
           // If the reply has no count, BusiCount keeps its earlier value; text that fails to
           // parse becomes 0.
           if (!string.IsNullOrEmpty(rec?.count))
           {
               int tmp = 0;
               int.TryParse(rec.count, out tmp);
               BusiCount = tmp;
           }
           // Rounds up with a floor of 1: a count of 13 gives ceil(13 / 6) = 3 pages, and a count
           // of 0 gives 1.
           TotalPage = (int)Math.Max(1, Math.Ceiling(BusiCount / 6d));
           // The reply holds only the requested page, so every record is copied into PageRecords.
           foreach (var item in Records)
           {
               PageRecords.Add(item);
           }
        }


        #endregion

        #region GetCBusiList
        /// <summary>
        /// Returns true and sets refRsp only when the service answers with resultCode "0".
        /// Otherwise refRsp is left as passed, the reason is logged and a prompt is shown;
        /// exceptions are handled the same way.
        /// </summary>
        public bool GetCBusiList(GetCBusiListParam req, ref GetCBusiListData refRsp)
        {
            #region 请求服务器

            ITradeInterface iTInterface = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            LORVETRO.Trade.Imp.Result<GetCBusiListData> result = new LORVETRO.Trade.Imp.Result<GetCBusiListData>();
            try
            {
                iTInterface.ExcTrade("ThirdPartyPrescriptionService", "getCBusiList", req, ref result);
                if (result != null && result.resultCode == "0")
                {
                    refRsp = result.result;
                    return true;
                }
                else
                {
                    PelveNo.Instance.WriteLog("ThirdPartyRecordManager GetCBusiList() rsp == null || rsp.resultCode != 0");
                    if (!string.IsNullOrEmpty(result?.msg))
                    {
                        PelveNo.Instance.WriteLog("ThirdPartyRecordManager GetCBusiList() " + result.msg);
                    }
                    PromptWindow2.Instance.SetPromptText("获取处方列表失败!", true, "确定");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ThirdPartyRecordManager GetCBusiList() ", ex);
                PromptWindow2.Instance.SetPromptText("获取处方列表失败!", true, "确定");
            }
            #endregion
            return false;
        }
        #endregion

        #region RecordListToDrugItemList
        /// <summary>
        /// Returns null rather than an empty list when there is no data or busiList is empty. Each
        /// business entry becomes a viewable item whose drugs carry the entry's busiId. Entries
        /// without drugs leave Drugs unset, and a missing presType becomes 0.
        /// </summary>
        public List<RecommendDrugItem> RecordListToDrugItemList(GetCBusiListData recordList)
        {
            List<RecommendDrugItem> items = new List<RecommendDrugItem>();
            if (recordList?.busiList != null && recordList.busiList.Count() > 0)
            {
                foreach (BusiInfo data in recordList.busiList)
                {
                    RecommendDrugItem temp = new RecommendDrugItem();
                    temp.BusiId = data.busiId;
                    temp.BusiTime = data.startTime;
                    temp.CanViewRecipe = true;
                    temp.url = data.auditUrl;
                    temp.status = data.status;
                    temp.docResult = data.docResult;
                    temp.docStatus = data.docStatus;
                    // 药品列表
                    if (data.drugs != null && data.drugs.Count > 0)
                    {
                        List<RecommendDrugInfoRes> drugs = new List<RecommendDrugInfoRes>();
                        foreach (Drug drug in data.drugs)
                        {
                            RecommendDrugInfoRes item = new RecommendDrugInfoRes();
                            item.busiId = data.busiId;
                            item.drugName = drug.drugName;
                            item.drugNum = drug.drugNum;
                            item.otc = (long)drug.otc;
                            drugs.Add(item);
                        }
                        temp.Drugs = drugs;
                    }
                    temp.presType = data.presType.HasValue ? data.presType.Value : 0;
                    items.Add(temp);
                }
            }
            else
                return null;

            return items;
        }
        #endregion

        #region GetPrescriptionUrl
        /// <summary>
        /// 获取处方详情
        /// </summary>
        /// <param name="recommendDrugItem"></param>
        /// <returns></returns>
        public override int GetPrescriptionUrl(ref RecommendDrugItem recommendDrugItem)
        {
             // Fetches nothing: it stores the record's URL and ID on the shared business object
             // and always returns 0.
             ThirdPartyPrescriptionBusinessDmn.Instance.PrescriptionUrl = recommendDrugItem.url;
             ThirdPartyPrescriptionBusinessDmn.Instance.BusiId = recommendDrugItem.BusiId.ToString();
             return 0;
        }
        #endregion

        #region GetPageRecords
        /// <summary>
        /// Rebuilds the request from the stored type and dates plus the cached store ID, then
        /// reloads for the current page.
        /// </summary>
        public override void GetPageRecords()
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            pairs.Add("type", type);
            pairs.Add("storeId", RequestCachData.Instance.storeID);
            pairs.Add("StartDate", startDate);
            pairs.Add("EndDate", endDate);
            GetRecords(pairs);
        }
        #endregion
    }
}
