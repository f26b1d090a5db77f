#region
// 工程名：JalriNix
// 文件名:DrugRecommendRecordManager.cs
// 文件描述:推药记录管理器
#endregion

#region using
using System;
using System.Collections.Generic;
using System.Linq;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using SyreTia.Log;
using GalaSoft.MvvmLight.Threading;
using DradaRio.Service;

#endregion

namespace JalriNix.ViewModel
{
  /// <summary>
  /// 推药记录管理器
  /// </summary>
    public class DrugRecommendRecordManager : BasePrescriptionRecord
    {
       



        #region 实现IPrescriptionRecordManager
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            // Only paging is reset; records are fetched later by GetRecords.
            base.Init();



        }

        
        #endregion

        #region 实现基类


        /// <summary>
        /// 获取记录
        /// </summary>
        public override void GetRecords(Dictionary<string,string> pairs)
        {
            
            // All three keys must be present, because the dictionary indexer throws on a missing
            // key; RecommendDrugVM adds all of them.
            string index = pairs["type"];
            string StartDate =pairs["StartDate"];
            string EndDate = pairs["EndDate"];
            int type = 3;

            // The "type" value is the view model's record type and goes unchanged to the query;
            // for non-numeric text, TryParse sets type to 0.
            int.TryParse(index, out type);
            // Everything is reset before the call, so a failed or empty query leaves page 1 of 1
            // with no rows.
            Records.Clear();
            PageRecords.Clear();
            BusiCount = 0;
            CurrentPage = TotalPage = 1;

            List<RecommendDrugInfoRes> list = null;

            // The list is filled through ref; each element is one drug row tagged with its busiId.
            int rsp =   APPMWebService.GetInstance().QueryRecommendDrugRecord( StartDate,EndDate ,type, ref list);

            if (rsp != 0)
            {
                App.OSSLog.Info(string.Format("获取推药记录失败,{0}", rsp));
                // The failure prompt is posted to the UI thread through CheckBeginInvokeOnUI.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    MainWindow.kPromptBox.SetPromptText("获取推药历史记录失败")
                    );
                return;
            }

            if (list == null)
                return;
            // Drug rows are grouped by busiId into one RecommendDrugItem each. Example: rows (A,
            // drug1), (B, drug2), (A, drug3) give two items in first-seen order: A with drug1 and
            // drug3, and B with drug2.
            foreach (var item in list)
            {
                bool isexit = false;
                foreach (var theRecommendDrugItem in Records)
                {

                    if (item.busiId==theRecommendDrugItem.BusiId)
                    {
                        isexit = true;
                        theRecommendDrugItem.Drugs.Add(item);
                    }

                }
                if (!isexit)
                {
                    RecommendDrugItem theRecommendDrugItem = new RecommendDrugItem();
                    theRecommendDrugItem.BusiId = item.busiId;
                    theRecommendDrugItem.BusiTime = item.recommendTime;
                    // BusiTime and CanViewRecipe come from the first row of a group. The recipe is
                    // viewable only when the global switch is 0 and that row's type is neither 0
                    // nor 2.
                    if (MainWindow.kDisableElectPrescriptionShow==0&&item.type!=0 && item.type != 2)
                    {
                        theRecommendDrugItem.CanViewRecipe = true;
                    }
                    theRecommendDrugItem.Drugs = new List<RecommendDrugInfoRes>();


                    theRecommendDrugItem.Drugs.Add(item);
                    Records.Add(theRecommendDrugItem);
                }




            }
            BusiCount = Records.Count;
            // Example: 13 grouped records give ceil(13 / 6) = 3 pages, and 0 records give 1 page.
            TotalPage = (int)Math.Max(1, Math.Ceiling(BusiCount / (double)PerPageCount));
            GetPageRecords();
        }
        /// <summary>
        /// 获取处方单
        /// </summary>
        /// <param name="recommendDrugItem"></param>
        public override int GetPrescriptionUrl(ref RecommendDrugItem recommendDrugItem)
        {
            SearchPicRsp rsp = null;
            int rtv = -999;

            // The query uses the business id and the code that ShowPrescription copied from the
            // first drug.
            rtv = DradaRio.Service.APPMWebService.Instance.PcSearchPicUrl(
                         recommendDrugItem.BusiId, ref rsp,recommendDrugItem.code
                        );
            // Fields are copied only when rtv is 0 and a response came back. Otherwise the item is
            // left as it was and rtv is returned unchanged, so ShowPrescription can report the
            // failure.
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
        /// 根据索引值获取记录类型
        /// </summary>
        /// <param name="index"></param>
        private int GetTypeByIndex(string index)
        {
            // A UI index is mapped to a type code: "0" to 3, "1" to 0, "2" to 1, "3" to 2 and "4"
            // to -1; any other text gives 3.
            int type = 3;
            if (index == "0") type = 3;
            else if (index == "1") type = 0;
            else if (index == "2") type = 1;
            else if (index == "3") type = 2;
            else if (index == "4") type = -1;
            return type;
        }



        #endregion
    }
}
