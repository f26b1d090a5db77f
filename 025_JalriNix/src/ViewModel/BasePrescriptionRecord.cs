#region
// 工程名：JalriNix
// 文件名:BasePrescriptionRecord.cs
// 文件描述:药历管理基类
#endregion

#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

#endregion


namespace JalriNix.ViewModel
{/// <summary>
 /// 推药记录管理器
 /// </summary>
    public abstract class BasePrescriptionRecord : ObservableObject, IPrescriptionRecordManager
    {
        #region 常量定义
        /// <summary>
        /// 每页记录数据
        /// </summary>
        protected const int PerPageCount = 6;
        #endregion
        #region 抽象函数
        /// <summary>
        /// 获取记录
        /// </summary>
        public abstract void GetRecords(Dictionary<string, string> pairs);
        /// <summary>
        /// 获取处方单
        /// </summary>
        /// <param name="recommendDrugItem"></param>
        public abstract int GetPrescriptionUrl(ref RecommendDrugItem recommendDrugItem);

        #endregion

        #region 实现IListDataManager


        /// <summary>
        /// Pages are 1-based: page 1 holds the first PerPageCount (6) records. The setter does no
        /// range check; the view model's paging commands keep the value between 1 and TotalPage.
        /// </summary>
        private int _currentPage=1;
        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage { get { return _currentPage; } set { _currentPage = value; RaisePropertyChanged("CurrentPage"); } }

        /// <summary>
        /// These Get/Set pairs let the view model move pages through the interface; every write
        /// goes through the property, so change notification is raised.
        /// </summary>
        public int GetCurrentPage()
        {
            return CurrentPage;
        }
        public void SetCurrentPage(int value)
        {
            CurrentPage = value;
        }

        /// <summary>
        /// TotalPage starts at 1, and subclasses recompute it as max(1, ceil(BusiCount / 6)), so an
        /// empty result still reports one page.
        /// </summary>
        private int _totalPage=1;
        /// <summary>
        /// 总页
        /// </summary>
        public int TotalPage { get { return _totalPage; } set { _totalPage = value; RaisePropertyChanged("TotalPage"); } }

        public int GetTotalPage()
        {
            return TotalPage;
        }
        public void SetTotalPage(int value)
        {
            TotalPage = value;
        }




        /// <summary>
        /// After a load, BusiCount holds the number of grouped items in Records, not the number of
        /// drug rows; it stays 0 until the first successful fetch.
        /// </summary>
        private int _busiCount;
        /// <summary>
        /// 当前总业务数
        /// </summary>
        public int BusiCount { get { return _busiCount; } set { _busiCount = value; RaisePropertyChanged("BusiCount"); } }

        public int GetBusiCount()
        {
            return BusiCount;
        }
        public void SetBusiCount(int value)
        {
            BusiCount = value;
        }
        /// <summary>
        /// 集合
        /// </summary>
        protected ObservableCollection<RecommendDrugItem> Records { get; set; }


        /// <summary>
        /// 集合
        /// </summary>
        public ObservableCollection<RecommendDrugItem> PageRecords { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public BasePrescriptionRecord()
        {
            // Records holds the whole fetched result, while the public PageRecords holds only the
            // slice for CurrentPage. Both are created here so GetPageRecords and subclasses can
            // clear them without null checks.
            Records = new ObservableCollection<RecommendDrugItem>();
            PageRecords = new ObservableCollection<RecommendDrugItem>();
            // Only in design mode are sample rows put into PageRecords, so a designer has content
            // to show; at run time both collections start empty.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                PageRecords.Add(new RecommendDrugItem
                {
                    BusiTime = "2015-05-22 15:18 ",
                    CanViewRecipe = true,

                    Drugs = new System.Collections.Generic.List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes>() { 
                    new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "阿莫西林胶囊",  drugNum= 1, otc= 0},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "抗病毒感冒冲剂",  drugNum= 2, otc= 1},
                                  new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "小柴胡颗粒",  drugNum= 2, otc= 0}


                }

                });
                PageRecords.Add(new RecommendDrugItem
                {
                    BusiTime = "2015-05-22 15:18 ",
                    CanViewRecipe = false,

                    Drugs = new System.Collections.Generic.List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes>() { 
                    new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "阿莫西林胶囊",  drugNum= 1, otc= 0},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "抗病毒感冒冲剂",  drugNum= 2, otc= 0},
                                  new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "小柴胡颗粒",  drugNum= 2, otc= 0}


                }

                });
                PageRecords.Add(new RecommendDrugItem
                {
                    BusiTime = "2015-05-22 15:18 ",
                    CanViewRecipe = true,
                    Drugs = new System.Collections.Generic.List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes>() { 
                    new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "阿莫西林胶囊",  drugNum= 1, otc= 0},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "抗病毒感冒冲剂",  drugNum= 2, otc= 1},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "蜜炼川贝枇杷膏",  drugNum= 2, otc= 1},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "阿莫西林胶囊",  drugNum= 1, otc= 1},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "抗病毒感冒冲剂",  drugNum= 2, otc= 1},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "蜜炼川贝枇杷膏",  drugNum= 2, otc= 1},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "阿莫西林胶囊",  drugNum= 1, otc= 1},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "抗病毒感冒冲剂",  drugNum= 2, otc= 1},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "蜜炼川贝枇杷膏",  drugNum= 2, otc= 2},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "阿莫西林胶囊",  drugNum= 1, otc= 2},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "抗病毒感冒冲剂",  drugNum= 2, otc= 0},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "蜜炼川贝枇杷膏",  drugNum= 2, otc= 0},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "阿莫西林胶囊",  drugNum= 1, otc= 0},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "抗病毒感冒冲剂",  drugNum= 2, otc= 0},
                           new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes(){ drugName = "蜜炼川贝枇杷膏",  drugNum= 2, otc= 0}


                }

                });
            }
        }

        #endregion
        #region 实现IPrescriptionRecordManager
        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void Init()
        {

            // Only paging is reset here; Records, PageRecords and BusiCount keep their contents
            // until a subclass reloads.
            CurrentPage = TotalPage = 1;


        }



        /// <summary>
        /// 获取当前页数据
        /// </summary>
        public virtual void GetPageRecords()
        {
            // PageRecords is cleared first, so an empty Records leaves an empty page rather than
            // stale rows.
            PageRecords.Clear();
            if (Records.Count == 0)
                return;
            // Example: CurrentPage 3 skips 12 records and takes up to 6, which gives records 13 to
            // 18. With 13 records in total, that page holds only record 13, and a page past the
            // end holds nothing.
            var list = Records.Skip((CurrentPage - 1) * PerPageCount).Take(PerPageCount);
            foreach (var item in list)
            {
                PageRecords.Add(item);
            }
        }
        /// <summary>
        /// 获取处方
        /// </summary>
        /// <param name="recommendDrugItem"></param>
        public void ShowPrescription(RecommendDrugItem recommendDrugItem)
        {
            // This is a global switch: at 1, prescriptions are never shown.
            // DrugRecommendRecordManager also reads it when setting CanViewRecipe.
            if (MainWindow.kDisableElectPrescriptionShow == 1)
                return;
            // Null items and items with CanViewRecipe false are ignored without any prompt.
            if (recommendDrugItem == null || !recommendDrugItem.CanViewRecipe)
                return;
           // The code is taken from the first drug and stays empty when there are no drugs.
           // Subclasses pass it on, and DrugsRegistrationRecordManager chooses its trade command
           // by whether it is empty.
           string code="";
                if (recommendDrugItem.Drugs != null&&recommendDrugItem.Drugs.Count() >0)
                   code= recommendDrugItem.Drugs[0].code;

                recommendDrugItem.code = code;
            int rtv = -999;
         
            // On success, the subclass fills url, status, reason and optionPharms on this same
            // item object, so the item sent below carries them.
            rtv = GetPrescriptionUrl(ref recommendDrugItem);

            // The url check runs first, so a failed call usually ends here without a log entry.
            // The rtv check below is reached only when the item still carries a url, for example
            // from an earlier successful fetch.
            if (string.IsNullOrEmpty(recommendDrugItem?.url)
                )
            {
                MainWindow.kPromptBox.SetPromptText("获取推药处方单失败!");
                return;
            }
            if (rtv != 0)
            {
                MainWindow.kPromptBox.SetPromptText("获取推药处方单失败!");
                SyreTia.Log.PelveNo.Instance.WriteLog($"RecommendDrugVM ShowPrescription rtv=={rtv} 获取处方单", 0);
                return;
            }

            // The filled item goes to recipients registered for the "ShowPrescription" token; none
            // of the failure paths above sends anything.
            Messenger.Default.Send<RecommendDrugItem>(recommendDrugItem, "ShowPrescription");
        }


        /// <summary>
        /// 清理
        /// </summary>
        public void Clear()
        {

        }
        #endregion
    }
}
