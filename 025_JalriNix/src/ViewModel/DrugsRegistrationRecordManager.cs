/*
 * Loads the drug registration records of one store over a date range from the trade service, turns
 * each registration into a RecommendDrugItem that lists its drugs, and pages them through the base
 * class. GetRecords checks the store id, widens the dates to whole days, calls
 * GetRegisterRecordList, converts the reply with RecordListToDrugItemList and then sets BusiCount,
 * TotalPage and the first page. To show a prescription, the base ShowPrescription takes the first
 * drug's code, which here is the registration code. GetPrescriptionUrl then fetches the image
 * through GetPic, which picks its trade command by whether that code is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreTia.Log;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace JalriNix.ViewModel
{
    public class DrugsRegistrationRecordManager : BasePrescriptionRecord
    {
        #region 实现IPrescriptionRecordManager
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            // Paging is reset, then records are loaded for the cached store id.
            base.Init();
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            pairs.Add("storeId", RequestCachData.Instance.storeID);
            GetRecords(pairs);



        }


        #endregion

        #region 实现基类


        /// <summary>
        /// 获取记录
        /// </summary>
        public override void GetRecords(Dictionary<string, string> pairs)
        {
            string storeId = pairs["storeId"];
            string StartDate = pairs["StartDate"];
            string EndDate = pairs["EndDate"];
            // The start becomes the first second of its day and the end the last second of its
            // day, so both end days are fully included. The view model passes days formatted as
            // yyyy-MM-dd.
            StartDate = StartDate + " 00:00:00";
            EndDate = EndDate + " 23:59:59";
            // The state is reset first, so each early return below leaves an empty list on page 1
            // of 1.
            Records.Clear();
            PageRecords.Clear();
            BusiCount = 0;
            CurrentPage = TotalPage = 1;
            int iStoreId;
            // A missing or non-numeric store id stops the load with a prompt, and no request is
            // sent.
            if (!string.IsNullOrEmpty(storeId))
            {
                if (!int.TryParse(storeId, out iStoreId))
                {
                    PromptWindow2.Instance.SetPromptText("获取药店Id失败！", true, btnText: "确定");
                    return;
                }
            }
            else
            {
                PromptWindow2.Instance.SetPromptText("获取药店Id失败！", true, btnText: "确定");
                return ;
            }

            List<GetRegisterRecordListRsp> rsp = new List<GetRegisterRecordListRsp>();

            // On failure, GetRegisterRecordList has already shown a prompt, so this branch only
            // returns with the reset state.
            if (GetRegisterRecordList(iStoreId, StartDate, EndDate, ref rsp))
            {
                List<RecommendDrugItem> list = new List<RecommendDrugItem>();
                // The converter returns null when the service sent no records; Records then stays
                // the empty collection cleared above.
                list = RecordListToDrugItemList(rsp);
                if (list!=null&&list.Count>0)
                {
                    // Records is replaced rather than filled; GetPageRecords reads whichever
                    // collection Records holds, and only PageRecords is public.
                    Records = new ObservableCollection<RecommendDrugItem>(list);
                }
            }
            else
            {
                return;
            }
            BusiCount = Records.Count;
            // Example: 7 registrations give ceil(7 / 6) = 2 pages.
            TotalPage = (int)Math.Max(1, Math.Ceiling(BusiCount / (double)PerPageCount));
            GetPageRecords();
        }
        /// <summary>
        /// 获取药品登记列表
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="refRsp"></param>
        public bool GetRegisterRecordList(int storeId, string startTime, string endTime, ref List<GetRegisterRecordListRsp> refRsp)
        {
            // The service instance comes from the IoC factory. The as cast yields null when the
            // instance is not an ITradeInterface; the call inside try then throws, and the catch
            // handles it.
            ITradeInterface iTrade = null;
            //连接业务服务器
            iTrade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            GetRegisterRecordListParam param = new GetRegisterRecordListParam();
            param.storeId = storeId;
            param.startTime = startTime;
            param.endTime = endTime;
            LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<GetRegisterRecordListRsp>> tmpRsp = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<GetRegisterRecordListRsp>>();
            try
            {
                // This runs the "GetRegisterRecordList" command of "APPMWebService", and tmpRsp is
                // replaced through ref.
                iTrade.ExcTrade<GetRegisterRecordListParam, LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<GetRegisterRecordListRsp>>>("APPMWebService", "GetRegisterRecordList", param, ref tmpRsp);
                // Only resultCode 0 counts as success; the result may still be null, and refRsp
                // takes it anyway.
                if (tmpRsp != null && tmpRsp.resultCode == 0)
                {
                    refRsp = tmpRsp.result;
                    return true;
                }

                // Any other outcome is logged, along with the server message when there is one,
                // and shown in a prompt; refRsp keeps its incoming value and false is returned.
                PelveNo.Instance.WriteLog("RecommendDrugVM.cs GetRegisterRecordList() rsp == null || rsp.resultCode != 0");
                if (!string.IsNullOrEmpty(tmpRsp?.msg))
                {
                    PelveNo.Instance.WriteLog("RecommendDrugVM.cs GetRegisterRecordList() " + tmpRsp.msg);
                }
                PromptWindow2.Instance.SetPromptText("获取药品登记列表失败!", true, btnText: "确定");
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog("RecommendDrugVM.cs GetRegisterRecordList() ", e);
                PromptWindow2.Instance.SetPromptText("获取药品登记列表失败!", true, btnText: "确定");
            }
            return false;
        }
        /// <summary>
        /// 将药品登记记录转换成推药记录
        /// </summary>
        /// <param name="recordList"></param>
        public List<RecommendDrugItem> RecordListToDrugItemList(List<GetRegisterRecordListRsp> recordList)
        {
            // Null or empty input gives null rather than an empty list; GetRecords checks for
            // this.
            List<RecommendDrugItem> itemList = new List<RecommendDrugItem>();
            if (recordList != null && recordList.Count > 0)
            {
                foreach (var record in recordList)
                {
                    RecommendDrugItem item = new RecommendDrugItem();
                    item.BusiId = record.businessId;
                    item.BusiTime = record.createTime.ToString();
                    // Every registration is marked viewable here; the base ShowPrescription still
                    // checks the global switch before showing anything.
                    item.CanViewRecipe = true; /// 因为药品登记必定是电子处方，所以一定可以查看
                    // Drugs is set only when the registration has drugs.
                    if (record.recommendDrugs!=null&&record.recommendDrugs.Count>0)
                    {
                        List<RecommendDrugInfoRes> drugs = new List<RecommendDrugInfoRes>();
                        foreach (var drug in record.recommendDrugs)
                        {
                            RecommendDrugInfoRes rec = new RecommendDrugInfoRes();
                            rec.busiId = drug.businessId;
                            rec.drugName = drug.drugName;
                            rec.drugNum = drug.drugAmount;
                            rec.otc = drug.otc;
                            rec.spec = drug.spec;
                            // The registration code is copied onto each drug, so the base
                            // ShowPrescription, reading the first drug's code, passes it to
                            // GetPic. A registration with no drugs yields an empty code.
                            rec.code = record.code;
                            drugs.Add(rec);
                        }
                        item.Drugs = drugs;
                    }
                    itemList.Add(item);
                }
            }
            else
                return null;
            return itemList;
        }

        /// <summary>
        /// 获取处方单
        /// </summary>
        /// <param name="recommendDrugItem"></param>
        public override int GetPrescriptionUrl(ref RecommendDrugItem recommendDrugItem)
        {
            SearchPicRsp rsp = null;
            int rtv = -999;

            // The lookup goes through this class's GetPic, using the business id and the code.
            rtv = GetPic(
                         recommendDrugItem.BusiId, ref rsp, recommendDrugItem.code
                        );
            // The result is copied only when GetPic returned 0 and filled rsp. GetPic can return 0
            // while rsp stays null; that case takes the else branch but still returns 0, and
            // ShowPrescription then fails on the empty url.
            if (rtv == 0 && rsp != null)
            {
                recommendDrugItem.url = rsp.url;
                recommendDrugItem.status = rsp.status;
                recommendDrugItem.reason = rsp.reason;
                recommendDrugItem.optionPharms = rsp.optionPharms;
            }
            else
            {
                App.OSSLog.Info(string.Format("获取推药处方单失败,DrugRecommendRecordManager GetPrescriptionUrl rsp==null"));
                PelveNo.Instance.WriteLog($"获取推药处方单失败,DrugRecommendRecordManager GetPrescriptionUrl rsp==null", 0);

            }

            return rtv;

        }
        /// <summary>
        /// 获取电子处方或获取建议历史处方
        /// </summary>
        /// <param name="businessId">查询业务单号</param>
        /// <param name="theSearchPicRsp">获取电子处方图片返回值</param>
        /// <returns>rtv=0表示业务正常</returns>
        public int GetPic(long businessId, ref SearchPicRsp theSearchPicRsp, string code= null)
        {
            try
            {
                string tradeCommandCode = null;


                // An empty code selects "reviewRecipe", which works from the business id alone;
                // any other code selects "showRecipeForRegister". Example: an item whose drugs
                // carry a registration code uses showRecipeForRegister.
                if (string.IsNullOrEmpty(code))
                {
                    tradeCommandCode = "reviewRecipe"; //需要 businessId
                }
                else 
             tradeCommandCode = "showRecipeForRegister";


                PelveNo.Instance.WriteLog($"DrugRecommendRecordManager GetPic() tradeCommandCode=" + tradeCommandCode);

                ITradeInterface iTrade = null;
                //连接业务服务器
                iTrade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                SearchPicParam param = new SearchPicParam();
                param.busiId = businessId;
                param.code = code;
                LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<SearchPicRsp> tmpRsp = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<SearchPicRsp>();
                iTrade.ExcTrade<SearchPicParam, LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<SearchPicRsp>>("APPMWebService", tradeCommandCode, param, ref tmpRsp);

                // resultCode 0 returns 0 even when the result is null; theSearchPicRsp is then
                // left as it was passed in.
                if (tmpRsp != null && tmpRsp.resultCode == 0)
                {
                    if (tmpRsp.result != null)
                        theSearchPicRsp = tmpRsp.result;
                    return 0;
                }

                PelveNo.Instance.WriteLog("DrugRecommendRecordManager GetPic()  rsp==null || rsp.resultCode != 0");
               
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog("DrugRecommendRecordManager GetPic() ", e);
                
            }
            // A non-zero result code, a null response or any exception returns -1.
            return -1;
        }
        #endregion
    }
}
