/*
 * Shows one selected consultation record with its prescription and its chronic-disease
 * registration history, and lets the user register for a purchase or go back to consulting. Work
 * starts when an item arrives on the "ConsultRecordItemSelect" message or through RegisterCommand.
 * GetPic then fetches the prescription into TheSearchPicRsp, GetRegistrationRecordList fetches
 * every registration record into RegistrationRecords, and GetPageConsultRecords cuts the current
 * page from that list into OnePageRecords. OnBuy later reads SelectedItem and TheSearchPicRsp, so
 * it depends on that loading having run first. Service calls go through ITradeInterface.ExcTrade,
 * and results and error prompts reach views as Messenger messages keyed by string tokens.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SyreTia.Log;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LORVETRO.APP.IocFactory;
using System.Collections.Generic;
using LORVETRO.Trade;

namespace LORVETRO.UI.View.ViewMode
{
    /// <summary>
    /// 个人中心：慢病登记详情 业务逻辑处理
    /// </summary>

    public class ConsultDetailsViewModel : PagingViewModel
    {
        /// <summary>
        /// 选中的咨询详情
        /// </summary>
        private ConsultRecordItem selectedItem;

        /// <summary>
        /// 处方图片信息
        /// </summary>
        private SearchPicRsp theSearchPicRsp;

        /// <summary>
        /// 登记记录列表
        /// </summary>
        private ObservableCollection<RegistrationRecordItem> registrationRecords;

        /// <summary>
        /// 选中的单条咨询详情
        /// </summary>
        public ConsultRecordItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                this.RaisePropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// 处方图片信息
        /// </summary>
        public SearchPicRsp TheSearchPicRsp
        {
            get { return theSearchPicRsp; }
            set
            {
                theSearchPicRsp = value;
                this.RaisePropertyChanged(() => TheSearchPicRsp);
            }
        }

        /// <summary>
        /// 取得登记记录最后时间
        /// </summary>
        public string TheLastTime
        {
            get
            {
                // Gives an empty string both when the list is null and when it has no items, so
                // bindings never see null.
                if (RegistrationRecords != null && RegistrationRecords.Count > 0)
                {
                    // Element 0 is taken as the service returned it, formatted like 2024-03-05
                    // 14:07:09 with a 24-hour clock.
                    return RegistrationRecords[0].createTime.ToString("yyyy-MM-dd HH:mm:ss");
                }

                return "";
            }
        }

        /// <summary>
        /// 登记记录列表
        /// </summary>
        public ObservableCollection<RegistrationRecordItem> RegistrationRecords
        {
            get { return registrationRecords; }
            set
            {
                registrationRecords = value;
                this.RaisePropertyChanged(() => RegistrationRecords);
                // TheLastTime has no field of its own and is computed from this list, so its
                // change must be raised here or bindings would keep the old time.
                this.RaisePropertyChanged(() => TheLastTime);
            }
        }

        /// <summary>
        /// 一页的登记记录列表
        /// </summary>
        private ObservableCollection<RegistrationRecordItem> onePageRecords;

        /// <summary>
        /// 一页的登记记录列表
        /// </summary>
        public ObservableCollection<RegistrationRecordItem> OnePageRecords
        {
            get { return onePageRecords; }
            set
            {
                onePageRecords = value;
                this.RaisePropertyChanged(() => OnePageRecords);
            }
        }
        /// <summary>
        /// 开始购药命令
        /// </summary>
        public RelayCommand BuyCommand { get; private set; }
        /// <summary>
        /// 去咨询命令
        /// </summary>
        public RelayCommand ReConsultCommand { get; private set; }
        /// <summary>
        /// 心血管登记命令
        /// </summary>
        public RelayCommand<ConsultRecordItem> RegisterCommand { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>

        public ConsultDetailsViewModel()
        {
            // Seven registration records per page; GetPageConsultRecords uses this to slice
            // RegistrationRecords.
            pageSize = 7;

            // Both tokens must match what senders use exactly;
            // ConsultRecordViewModel.OnItemSelected sends on "ConsultRecordItemSelect", and
            // OnClear receives the string payload but ignores it.
            Messenger.Default.Register<ConsultRecordItem>(this, "ConsultRecordItemSelect", OnConsultRecordItemSelected);
            Messenger.Default.Register<string>(this, "ConsultDetailsClear", OnClear);
            //execute命令
            BuyCommand = new RelayCommand(OnBuy);
            ReConsultCommand = new RelayCommand(ReConsult);
            // Unlike the other commands this one takes the clicked item as its parameter;
            // OnRegister falls back to the current SelectedItem when the parameter is null.
            RegisterCommand = new RelayCommand<ConsultRecordItem>(OnRegister);

            // Paging commands are built here on the derived handlers so that each page change also
            // reslices OnePageRecords.
            HomeCommand = new RelayCommand(OnClickHomeBtn);
            PrevCommand = new RelayCommand(OnClickPrevBtn);
            NextCommand = new RelayCommand(OnClickNextBtn);
            RefreshCommand = new RelayCommand(OnClickRefreshBtn);
            // Created up front because GetPageConsultRecords calls Clear on it before anything
            // else and would throw on null.
            OnePageRecords = new ObservableCollection<RegistrationRecordItem>();
        }
        /// <summary>
        /// 首页
        /// </summary>
        public void OnClickHomeBtn()
        {
            // The base call moves the page first; only then does the reslice read the updated
            // CurrentPage.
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
        /// 选中一条详情
        /// </summary>
        /// <param name="item">选中的一条详情</param>
        public void OnConsultRecordItemSelected(ConsultRecordItem item)
        {
            SelectedItem = item;

            // A record needs a non-empty code and a positive businessId before any service call;
            // otherwise nothing is fetched and a generic failure prompt is shown.
            if (SelectedItem != null && !string.IsNullOrEmpty(SelectedItem.code) && SelectedItem.businessId>0)
            {
                //什么状态都显示处方
                GetPic(SelectedItem.businessId, SelectedItem.code);
                //获取当前记录登记状态
                List<long> businessIds = new List<long>();
                businessIds.Add(SelectedItem.businessId);
                // The service takes a list of IDs, but only this one record's businessId is sent.
                GetRegistrationRecordList(businessIds);
                // Must follow GetRegistrationRecordList, because the slice is cut from the
                // RegistrationRecords that call just replaced.
                GetPageConsultRecords();
                // GetPic clears TheSearchPicRsp before its request and sets it only on success, so
                // null here means the prescription fetch failed or threw.
                if (TheSearchPicRsp == null)
                {
                    Messenger.Default.Send("获取处方失败!", "ShowModalErrorPrompt");
                }

                // The details view is asked to open even when the prescription is null, right
                // after the error prompt.
                Messenger.Default.Send(TheSearchPicRsp, "ShowConsultDetails");
            }
            else
            {
                PelveNo.Instance.WriteLog("ConsultDetailsViewModel.cs OnConsultRecordItemSelected()  item==null"); 
                Messenger.Default.Send("获取数据失败!", "ShowModalErrorPrompt");
            }
          
        }

        /// <summary>
        /// 选中一条详情-登记
        /// </summary>
        /// <param name="item">选中的一条详情</param>
        public void OnRegister(ConsultRecordItem item)
        {
            if (item != null)
            {
                // A null command parameter keeps the previously selected item, so the checks below
                // then run against it.
                SelectedItem = item;
            }

            if (SelectedItem != null && !string.IsNullOrEmpty(SelectedItem.code) && SelectedItem.businessId > 0)
            {
                GetPic(SelectedItem.businessId, SelectedItem.code);
                //获取当前记录登记状态
                List<long> businessIds = new List<long>();
                businessIds.Add(SelectedItem.businessId);
                GetRegistrationRecordList(businessIds);
                GetPageConsultRecords();
                if (TheSearchPicRsp == null)
                {
                    Messenger.Default.Send("获取处方失败!", "ShowModalErrorPrompt");
                }

                // Same loading order as OnConsultRecordItemSelected, but the result goes to the
                // registration view on "ShowRegisterInfo".
                Messenger.Default.Send(TheSearchPicRsp, "ShowRegisterInfo");
            }
            else
            {
                PelveNo.Instance.WriteLog("ConsultDetailsViewModel.cs OnConsultRecordItemSelected()  item==null");
                Messenger.Default.Send("获取数据失败!", "ShowModalErrorPrompt");
            }
        }
        /// <summary>
        /// 登记开始购买
        /// </summary>
        public void OnBuy()
        {
            if (SelectedItem != null)
            {
                // Only registerFlag 1 allows buying; any other value returns without a prompt.
                // Prescription status codes, from the comment below: 0 pending, 1 approved, 2
                // rejected, 100 expired, 200 no drugs.
                if (SelectedItem.registerFlag == 1)//可以编辑购药
                {
                    if (TheSearchPicRsp != null)
                    {
                        //专业审核 0 待审核1 通过 2拒绝 100 过期  200 无药
                        if (TheSearchPicRsp.status == 0)
                        {
                            Messenger.Default.Send("处方未审核，不能登记购买!", "ShowModalErrorPrompt");
                            return;
                        }
                        else if (TheSearchPicRsp.status==2||TheSearchPicRsp.status==100)
                        {
                            Messenger.Default.Send("处方审核不通过，不能登记购买!", "ShowModalErrorPrompt");
                            return;
                        }
                        else if (TheSearchPicRsp.status==200)
                        {
                            Messenger.Default.Send("处方没有药品，不能登记购买!", "ShowModalErrorPrompt");
                            return;
                        }
                        else if (TheSearchPicRsp.status == 1)
                        {
                           long storeId2=0; 
                                // storeID from the request cache is text; if it doesn't parse as a
                                // long, no registration is sent and no prompt appears. Status
                                // values other than the five listed also end here with no action.
                                if(long.TryParse(RequestCachData.Instance.storeID,out storeId2))
                                {
                                    // The record's startTime is sent as text in the same
                                    // yyyy-MM-dd HH:mm:ss form used for TheLastTime.
                                    RegistrationAndBuy(SelectedItem.businessId, storeId2,RequestCachData.Instance.storeName, SelectedItem.startTime.ToString("yyyy-MM-dd HH:mm:ss"));
                                }
                        }
                    }
                    else
                    {
                        // Reached when GetPic has not run or failed, so a purchase can't proceed
                        // without a loaded prescription.
                        Messenger.Default.Send("缺少处方数据!", "ShowModalErrorPrompt");
                        return;
                    }
                }
            }
            else
            {
                Messenger.Default.Send("获取数据失败!", "ShowModalErrorPrompt");
            }
        }

        /// <summary>
        /// 清数据
        /// </summary>
        public void OnClear(string str)
        {
            // Resets the selection and prescription through their setters so bound views update;
            // the registration list is emptied in place rather than replaced.
            SelectedItem = null;
            TheSearchPicRsp = null;
           if(RegistrationRecords!=null)
           {
               RegistrationRecords.Clear();
           }
        }

        /// <summary>
        /// 获取处方图片
        /// </summary>
        public void GetPic(long businessId, string code = null)
        {
            // Cleared first so that any failure path below leaves null, which the callers test
            // for.
            TheSearchPicRsp = null;
            string serviceName;
            // Choice of service name depends on code: empty or null selects "reviewRecipe",
            // otherwise "showRecipeForRegister". Both callers here check that code is non-empty,
            // so they always use the second.
            if (string.IsNullOrEmpty(code))
            {
                PelveNo.Instance.WriteLog("ConsultDetailsViewModel.cs GetPic()  string.IsNullOrEmpty(code)");
                serviceName = "reviewRecipe";//新用户专业审核额
            }
            else
            {
                PelveNo.Instance.WriteLog(string.Format("ConsultDetailsViewModel.cs GetPic()  reviewRecipe code={0}", code));
                serviceName = "showRecipeForRegister";//老用户以前审核的
            }

          
            ITradeInterface tradeService = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

            SearchPicParam getPicParam = new SearchPicParam();
            getPicParam.busiId = businessId;
            getPicParam.code = code;
            Result<SearchPicRsp> rsp = new Result<SearchPicRsp>();
            try
            {
                // The response is written back through ref rsp, replacing the empty Result created
                // above.
                tradeService.ExcTrade<SearchPicParam, Result<SearchPicRsp>>("APPMWebService", serviceName, getPicParam, ref rsp);
                // Success needs both a non-null result and resultCode 0; any other outcome is only
                // written to the log and shows no prompt here.
                if (rsp?.result != null && rsp.resultCode == 0)
                {
                    TheSearchPicRsp = rsp.result;

                    if (TheSearchPicRsp != null)
                    {
                        // Sends the backing field, which at this point holds the same object just
                        // assigned through the property.
                        Messenger.Default.Send(theSearchPicRsp, "ShowPrescription");

                    }
                    else
                    {
                        Messenger.Default.Send("获取处方失败!" ,"ShowModalErrorPrompt");
                    }

                }
                else
                {
                    PelveNo.Instance.WriteLog("ConsultDetailsViewModel.cs GetPic()  rsp?.result == null || rsp.resultCode != 0");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the call are swallowed after logging, leaving TheSearchPicRsp
                // null.
                PelveNo.Instance.WriteLog("ConsultDetailsViewModel.cs GetPic() ", ex);
            }
        }


        /// <summary>
        /// 登记并查询购药
        /// </summary>
        public void RegistrationAndBuy(long businessId, long storeId, string storeName, string startTime)
        {
            ITradeInterface tradeService = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            AddNewChronicDiseaseRecordParam addNewChronicDiseaseRecordParam = new AddNewChronicDiseaseRecordParam();
            addNewChronicDiseaseRecordParam.businessId = businessId;
            addNewChronicDiseaseRecordParam.storeId = storeId;
            addNewChronicDiseaseRecordParam.storeName = storeName;
            addNewChronicDiseaseRecordParam.startTime = startTime;
            Result rsp = new Result();
            try
            {
                // The request carries businessId, storeId, storeName and startTime; only
                // resultCode and msg of the reply are read.
                tradeService.ExcTrade<AddNewChronicDiseaseRecordParam, Result>("APPMWebService", "AddNewChronicDiseaseRecord", addNewChronicDiseaseRecordParam, ref rsp);
                if (rsp != null)
                {
                    if (rsp.resultCode == 0)
                    {
                        // Success goes out on this class's own token, not on the error prompt
                        // token used for failures.
                        Messenger.Default.Send("信息登记成功，请联系店员购买药品!", "ConsultDetailsViewModel");
                    }
                    else
                    {
                        // A non-zero resultCode shows the server's msg when there is one, else the
                        // generic failure text; either way the code is logged.
                        if (!string.IsNullOrEmpty(rsp.msg))
                        {
                            Messenger.Default.Send(rsp.msg, "ShowModalErrorPrompt");
                        }
                        else
                        {
                            Messenger.Default.Send("登记失败!", "ShowModalErrorPrompt");
                        }

                        PelveNo.Instance.WriteLog(string.Format("ConsultDetailsViewModel.cs RegistrationAndBuy()  rsp.resultCode={0}", rsp.resultCode));
                       
                    }
                }
                else
                {
                    // A null reply and a thrown exception both end with the same generic failure
                    // prompt as a non-zero code without msg.
                    Messenger.Default.Send("登记失败!", "ShowModalErrorPrompt");
                    PelveNo.Instance.WriteLog("ConsultDetailsViewModel.cs RegistrationAndBuy()  rsp==null");
                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send("登记失败!", "ShowModalErrorPrompt");
                PelveNo.Instance.WriteLog("ConsultDetailsViewModel.cs RegistrationAndBuy() ", ex);
            }
        }

        /// <summary>
        /// 去咨询
        /// </summary>
        public void ReConsult()
        {
            if (SelectedItem != null)
            {
                // Sent before OnClear because OnClear sets SelectedItem to null.
                Messenger.Default.Send(SelectedItem, "ChronicDiseaseToConsult");
                this.OnClear(null);
            }
            else
            {
                Messenger.Default.Send("获取数据失败!", "ShowModalErrorPrompt");
            }
        }

        /// <summary>
        /// 加载当前页的条数
        /// </summary>
        public void GetPageConsultRecords()
        {
            // The existing collection is emptied first, so a page that yields nothing leaves bound
            // views showing an empty list.
            OnePageRecords.Clear();
            ObservableCollection<RegistrationRecordItem> onePageRecords = null;

            if (RegistrationRecords != null)
            {

                // Page numbers are treated as 1-based: with pageSize 7, CurrentPage 2 skips 7 and
                // takes at most 7, indexes 7 to 13; with 10 records it yields 3.
                onePageRecords = new ObservableCollection<RegistrationRecordItem>(RegistrationRecords.Skip((CurrentPage - 1) * pageSize).Take(pageSize));

            }

            // The collection is replaced only when the slice has items; an empty or null slice
            // keeps the cleared one from above.
            if (onePageRecords != null && onePageRecords.Count > 0)
            {
                OnePageRecords = onePageRecords;
            }
        }

        /// <summary>
        /// 获取登记记录列表
        /// </summary>
        /// <param name="businessList">业务ID列表</param>
        public void GetRegistrationRecordList(List<long> businessList)
        {
            ITradeInterface tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

            GetChronicDiseaseRegisterListParam getRecordsParam = new GetChronicDiseaseRegisterListParam();
            getRecordsParam.businessIds = businessList;

            Result<List<RegistrationRecordItem>> rsp = new Result<List<RegistrationRecordItem>>();
            try
            {

                tradeService.ExcTrade<GetChronicDiseaseRegisterListParam, Result<List<RegistrationRecordItem>>>("APPMWebService",
                    "GetChronicDiseaseRegisterList", getRecordsParam, ref rsp);

                // Same success rule as GetPic: non-null result and resultCode 0; an empty list
                // still counts as success and sets the total to 0.
                if (rsp?.result != null && rsp.resultCode == 0)
                {
                    // The base paging logic reads TotalItemNumber, so it is set before the list is
                    // published.
                    TotalItemNumber = rsp.result.Count;
                    for (int i = 0; i < rsp.result.Count; i++)
                    {
                        // rowIndex is each record's 0-based position in the full list, so it keeps
                        // counting across pages, e.g. the first item on page 2 has rowIndex 7.
                        rsp.result[i].rowIndex = i;
                    }

                    // Assigned through the property so both RegistrationRecords and TheLastTime
                    // raise change notifications.
                    RegistrationRecords = new ObservableCollection<RegistrationRecordItem>(rsp.result);

                }
                else
                {
                    PelveNo.Instance.WriteLog("ConsultDetailsViewModel.cs GetRegistrationRecordList()  rsp?.result == null || rsp.resultCode != 0");
                    TotalItemNumber = 0;
                    // On failure the total and list are reset, so the next GetPageConsultRecords
                    // leaves OnePageRecords empty.
                    RegistrationRecords = null;
                    Messenger.Default.Send("获取登记记录列表失败!", "ShowModalErrorPrompt");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConsultDetailsViewModel.cs GetRegistrationRecordList() ", ex);
                TotalItemNumber = 0;
                RegistrationRecords = null;
                Messenger.Default.Send("获取登记记录列表失败!", "ShowModalErrorPrompt");
            }

        }
    }
}
