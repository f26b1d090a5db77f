/*
 * Loads a user's consultation records from the trade service and shows them four per page.
 * OnGetWxId, reached from LoadCommand with the current user's openId or from the
 * "ConsultRecordWxId" message, calls GetConsultRecord, stores the whole list in ConsultRecords,
 * sets TotalItemNumber and slices the current page into OnePageConsultRecords. Selecting a row
 * forwards the item on the "ConsultRecordItemSelect" token, where ConsultDetailsViewModel takes
 * over loading its details.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DradaRio.User;

namespace LORVETRO.UI.View.ViewMode
{
    /// <summary>
    /// 个人中心：慢病登记记录 业务逻辑处理
    /// </summary>
    public class ConsultRecordViewModel : PagingViewModel
    {
        /// <summary>
        /// 咨询记录列表
        /// </summary>
        private ObservableCollection<ConsultRecordItem> consultRecords;

        /// <summary>
        /// 单页咨询记录列表
        /// </summary>
        private ObservableCollection<ConsultRecordItem> onePageConsultRecords;

        /// <summary>
        /// 咨询记录列表
        /// </summary>
        public ObservableCollection<ConsultRecordItem> ConsultRecords
        {
            get { return consultRecords; }
            set
            {
                consultRecords = value;
                this.RaisePropertyChanged(() => ConsultRecords);
            }
        }

        /// <summary>
        /// 单页咨询记录列表
        /// </summary>
        public ObservableCollection<ConsultRecordItem> OnePageConsultRecords
        {
            get { return onePageConsultRecords; }
            set
            {
                onePageConsultRecords = value;
                this.RaisePropertyChanged(() => OnePageConsultRecords);
            }
        }
        /// <summary>
        /// 加载微信用户命令
        /// </summary>
        public RelayCommand LoadCommand { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ConsultRecordViewModel()
        {
            // Both collections start empty, not null, so bindings and the first slice have
            // something to work on.
            ConsultRecords = new ObservableCollection<ConsultRecordItem>();
            OnePageConsultRecords = new ObservableCollection<ConsultRecordItem>();
          
            // The message payload is the user ID string, handled the same way as a load from
            // LoadCommand.
            Messenger.Default.Register<string>(this, "ConsultRecordWxId", OnGetWxId);
            // Four consultation records per page, used by GetPageConsultRecords.
            pageSize = 4;
            HomeCommand = new RelayCommand(OnClickHomeBtn);
            PrevCommand = new RelayCommand(OnClickPrevBtn);
            NextCommand = new RelayCommand(OnClickNextBtn);
            RefreshCommand = new RelayCommand(OnClickRefreshBtn);
            LoadCommand=new RelayCommand(OnLoad);
        }
        /// <summary>
        /// 加载
        /// </summary>
        private void OnLoad()
        {
            // Reuses the message handler with the current user's openId, so a load and a
            // "ConsultRecordWxId" message take the same path.
            OnGetWxId(UserInfoDmn.Instance.openId);
        }
        /// <summary>
        /// 回首页
        /// </summary>
        public void OnClickHomeBtn()
        {
            base.OnClickHomeBtn();
            GetPageConsultRecords();
        }

        /// <summary>
        /// 上页
        /// </summary>
        public void OnClickPrevBtn()
        {
            base.OnClickPrevBtn();
            GetPageConsultRecords();
        }

        /// <summary>
        /// 下页
        /// </summary>
        public void OnClickNextBtn()
        {
            base.OnClickNextBtn();
            GetPageConsultRecords();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void OnClickRefreshBtn()
        {
            base.OnClickRefreshBtn();
            GetPageConsultRecords();
        }

        /// <summary>
        /// 选中一条咨询记录
        /// </summary>
        /// <param name="item">选中的一条咨询记录</param>
        public void OnItemSelected(ConsultRecordItem item)
        {
            if (item != null)
            {
                // Only a non-null item is forwarded; a null one is just passed to the log.
                Messenger.Default.Send(item, "ConsultRecordItemSelect");
            }
            else
            {
                PelveNo.Instance.WriteLog("ConsultRecordViewModel.cs OnItemSelected() item==null");
            }
        }

        /// <summary>
        /// 根据用户ID获取咨询记录
        /// </summary>
        /// <param name="ftid">用户ID</param>
        public void OnGetWxId(string ftid)
        {
            List<ConsultRecordItem> consultRecordItems = new List<ConsultRecordItem>();
            // An empty or null ID skips the service call and falls through to the reset at the
            // end.
            if (!string.IsNullOrEmpty(ftid))
            {
                // True with an empty result leaves consultRecordItems as the empty list created
                // above, so ConsultRecords becomes empty and the total is 0.
                if (GetConsultRecord(ftid, ref consultRecordItems))
                {
                    // A new collection is assigned through the property, so views rebind to it
                    // rather than to the old one.
                    ConsultRecords = new ObservableCollection<ConsultRecordItem>(consultRecordItems);
                    if (ConsultRecords != null)
                    {
                        TotalItemNumber = ConsultRecords.Count;//总条数
                        GetPageConsultRecords();
                        return;
                    }
                    else
                    {
                        Messenger.Default.Send("暂无咨询记录!", "ShowModalErrorPrompt");
                    }
                }
                else
                {
                    Messenger.Default.Send("获取咨询记录失败!", "ShowModalErrorPrompt");
                }
            }
            else
            {
                Messenger.Default.Send("获取用户数据失败!", "ShowModalErrorPrompt");
            }

            // Every failure path ends here: total 0, the list emptied in place and the page
            // resliced, which leaves OnePageConsultRecords empty.
            TotalItemNumber = 0;//总条数
            if (ConsultRecords != null)
            {
                ConsultRecords.Clear();
            }
            //清空咨询记录列表
            GetPageConsultRecords();
          
        }

        /// <summary>
        /// 获取用户的咨询记录
        /// </summary>
        /// <param name="ftid">用户ID</param>
        /// <param name="consultRecordItems">咨询记录列表</param>
        /// <returns>是否获取成功</returns>
        public bool GetConsultRecord(string ftid, ref List<ConsultRecordItem> consultRecordItems)
        {
            ITradeInterface tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

            GetConsultRecordByWxIdParam getRecordsParam = new GetConsultRecordByWxIdParam();
            getRecordsParam.wxId = ftid;
            int chainId;
            // chainId from the request cache must parse as an int; if it doesn't, no request is
            // sent and the method reports failure.
            if (!int.TryParse(LORVETRO.Trade.RequestCachData.Instance.chainId, out chainId))
            {
                return false;
            }

            getRecordsParam.chainId = chainId;
            Result<List<ConsultRecordItem>> rsp = new Result<List<ConsultRecordItem>>();
            try
            {
                tradeService.ExcTrade<GetConsultRecordByWxIdParam, Result<List<ConsultRecordItem>>>("APPMWebService", "GetConsultRecordByWxId", getRecordsParam, ref rsp);

                if (rsp != null && rsp.resultCode == 0)
                {
                    // The caller's list is replaced only when the result has items; otherwise it
                    // keeps what was passed in and the call still returns true.
                    if (rsp.result != null && rsp.result.Count > 0)
                    {
                        consultRecordItems = rsp.result;
                    }

                    // True here means the service answered with resultCode 0, not that any records
                    // exist.
                    return true;
                }
                else
                {
                    PelveNo.Instance.WriteLog("ConsultRecordViewModel.cs GetConsultRecord() rsp == null || rsp.resultCode != 0");
                    return false;
                }

            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConsultRecordViewModel.cs GetConsultRecord() ", ex);
                return false;
            }
        }

        /// <summary>
        /// 加载当前页的条数
        /// </summary>
        public void GetPageConsultRecords()
        {
            // The slice is applied on the UI thread: right away if already on it, otherwise
            // queued, so the update may happen after this method returns.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (ConsultRecords != null)
                {
                    // Unlike the details page, the collection is always replaced. With pageSize 4,
                    // CurrentPage 3 skips 8 and takes at most 4; with 10 records it gets 2.
                    OnePageConsultRecords = new ObservableCollection<ConsultRecordItem>(
                ConsultRecords.Skip((CurrentPage - 1) * pageSize).Take(pageSize));
                }
                else
                {
                    OnePageConsultRecords = new ObservableCollection<ConsultRecordItem>();
                }
            
            });
            
        }
    }
}
