/*
 * Loads the tracking history of one dispatch for display. LoadCMD passes a dispatch number to
 * GetData. GetData asks the trade service ("DTPService", "yyk_dispatchTrach"), turns each returned
 * record into a LogisticsItem with the newest first, and marks the two ends of the timeline. Only
 * then does it assign LogisticsData, so bindings see one finished collection. If the call throws,
 * or the response is not code "200" or lacks data, the method logs and leaves LogisticsData as it
 * was.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using LORVETRO.Trade.DTP.Entries;
using LORVETRO.Trade.DTP.Entries.RequestEntry;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View.Mode.DTP;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LORVETRO.UI.View.ViewMode.DrugstoreCenter
{
    public class DtpLogisticsVM : ViewModelBase
    {
        public string DispatchNo = "";

        ObservableCollection<LogisticsItem> logisticsData;
        public ObservableCollection<LogisticsItem> LogisticsData
        {
            get { return logisticsData; }
            set
            {
                logisticsData = value;
                RaisePropertyChanged(() => LogisticsData);
            }
        }

        /// <summary>
        /// Created on first access and reused after that. The command parameter, not the DispatchNo
        /// field, is the number that gets queried.
        /// </summary>
        private RelayCommand<string> loadCMD;//订单列表Load时
        public RelayCommand<string> LoadCMD
        {
            get
            {
                return loadCMD ?? (loadCMD = new RelayCommand<string>((string DispatchNo) =>
                {
                    GetData(DispatchNo);
                }));
            }
        }

        private void GetData(string logisticsId)
        {
            // This local deliberately has the same name as the property. It is filled completely
            // before being published at the end.
            ObservableCollection<LogisticsItem> LogisticsData = new ObservableCollection<LogisticsItem>();
            var Logistics = new Trade.DTP.Entries.RequestEntry.yyk_dispatchTrachReq();
            Logistics.dispatchno = logisticsId;
            //调用交易系统服务获取数据
            ITradeInterface tradeService = TradeIocFactory.GetTradeServiceInstance() as ITradeInterface;
            var result = new Trade.DTP.Entries.Result<Trade.DTP.Entries.ResponeEntry.yyk_dispatchTrachRsp>();
            try
            {
                tradeService.ExcTrade<Trade.DTP.Entries.RequestEntry.yyk_dispatchTrachReq, Trade.DTP.Entries.Result<Trade.DTP.Entries.ResponeEntry.yyk_dispatchTrachRsp>>("DTPService", "yyk_dispatchTrach", Logistics, ref result);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("DTP 获取物流数据", ex);
                return;
            }
            // The code is compared as the string "200". Every nested level must be non-null before
            // any item is built.
            if (result != null && result.code == "200" && result.data != null && result.data.data != null)
            {
                List<LORVETRO.Trade.DTP.Entries.ResponeEntry.logistics> logistics = result.data.data;
                // Reverses the response list in place. If the service returns [A, B, C], the items
                // are built as C, B, A, so the newest entry is shown first.
                logistics.Reverse();//默认需要逆序 最新物流信息要显示在最上方
                foreach (LORVETRO.Trade.DTP.Entries.ResponeEntry.logistics l in logistics)
                {
                    // Date is left unset at first, so an item whose time cannot be parsed keeps
                    // the default value.
                    LogisticsItem logisticsItem = new LogisticsItem();//初始化时不设置时间 用于判断并转换时间格式

                    System.DateTime tempTime;
                    // The first two parts of time are joined with a space before parsing, for
                    // example a date part and a clock part.
                    if (System.DateTime.TryParse(l.time[0] + " " + l.time[1], out tempTime))
                    {
                        logisticsItem.Date = tempTime;
                    }

                    // The address and the remark are joined with two spaces into a single status
                    // line.
                    logisticsItem.LogisticsStatus = l.address + "  " + l.remark;
                    LogisticsData.Add(logisticsItem);
                }
            }
            else
            {
                PelveNo.Instance.WriteLog("DTP 获取物流数据 null");
                return;
            }

            // IsEnd is true only at index 0, the newest entry. IsFirst is true only at the last
            // index, the oldest. With a single entry, both flags are true.
            for (int i = 0; i < LogisticsData.Count; i++)
            {
                if (i == 0)
                {
                    LogisticsData[i].IsEnd = true;
                }
                else
                {
                    LogisticsData[i].IsEnd = false;
                }

                if (i == (LogisticsData.Count - 1))
                {
                    LogisticsData[i].IsFirst = true;
                }
                 else
                {
                    LogisticsData[i].IsFirst = false;
                }
            }
            // The "this." is needed because of the local of the same name. This assignment raises
            // the change notification.
            this.LogisticsData = LogisticsData;
        }

    }
}
