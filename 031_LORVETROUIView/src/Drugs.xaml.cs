/*
 * Drives a drug-browsing step: a drug type list, a search box filled from an on-screen input
 * control, paging buttons, a cart window, and messages that move the flow toward consultation.
 * Most behavior arrives through Messenger tokens registered in the constructor: selection index
 * changes, not-found prompts, add-drug result codes, plain prompts, and the consult request. That
 * request stores the chosen drugs as flow resources and asks for the next step. The service calls
 * fetch drug details, pick a doctor account and load doctor records; each catches exceptions, logs
 * them and returns null or false instead of throwing.
 */
using AnswerCtl;
using DradaRio;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Common;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views.DTP;
using LORVETRO.UI.View.Views.Home;
using GalaSoft.MvvmLight.Messaging;
using JalriNix;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// Drugs.xaml 的交互逻辑
    /// </summary>
    public partial class Drugs : StepNodeBase
    {
        /// <summary>
        /// Starts from the shared proxy's input control; InputCond creates a fresh AnswerInput only
        /// when this is null.
        /// </summary>
        AnswerInput input = AnswerInputProxy.Instance.InputFrom;

        SelectedDrugsWindow selectedDrugsWindow;

        /// <summary>
        /// Set on the first Loaded so the scroll hooks are wired only once, even though Loaded can
        /// fire again whenever the control re-enters the visual tree; without it, each reload would
        /// add another Click handler and one click would scroll several lines.
        /// </summary>
        bool scrollHooked;

        public Drugs()
        {
            InitializeComponent();
            // Each token is a string key; only messages sent with the same key and payload type
            // reach the matching handler.
            Messenger.Default.Register<int>(this, "DTPSelectIndex", (index) =>
            {
                DrugType.SelectedIndex = index;
            });
            Messenger.Default.Register<String>(this, "dtpDrugFuzzyQuery", (str) =>
            {
                PromptWindow promptWindow = new PromptWindow();
                promptWindow.SetPromptText("暂无找到“" + str + "”相关药品");
                promptWindow.ShowDialog();
            });
            Messenger.Default.Register<List<ConfirmDrugItem>>(this, "DtpConsult", this.ToConsult);
            Messenger.Default.Register<int>(this, "DtpAddDrugStatus", OnAddedDrug);
            Messenger.Default.Register<string>(this, "DtpPrompt", Prompt);
        }

        private void Prompt(string messeage)
        {
            // BeginInvoke queues the prompt on this control's dispatcher and returns at once, so
            // the message can be sent from any thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow2.Instance.SetPromptText(messeage, true, "确定");
            }));
        }

        private void OnAddedDrug(int resultCode)
        {
            try
            {
                string message = null;
                // Codes -1 and -2 share one failure text, -3 and -4 each get their own text, and
                // every other code, including zero and positive values, shows nothing.
                switch (resultCode)
                {
                    case -2:
                    case -1:
                        message = "添加药品失败";
                        break;
                    case -3:
                        message = "所选药品数量超出限制";
                        break;
                    case -4:
                        message = "药品不能重复添加";
                        break;
                }
                if (message != null)
                {
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow2.Instance.SetPromptText(message, true, "确定");
                }
            }
            catch (Exception)
            {

            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared on every load, including later loads that return before the hook setup
            // below.
            searchInput.Text = "";
            if (scrollHooked)
            {
                return;
            }
            scrollHooked = true;
            // The ScrollViewer is a named part of the list's template, so it can be found only
            // once the template is applied; that is why the lookup runs on Loaded.
            ScrollViewer scroll = DrugType.Template.FindName("scroll", DrugType) as ScrollViewer;
            // Marking the feedback handled stops the window from shifting when a touch pan reaches
            // the end of the list.
            scroll.ManipulationBoundaryFeedback += (s, ea) => { ea.Handled = true; };
            this.btnScrollUp.Click += (s, ea) => { scroll.LineUp(); };
            this.btnScrollDown.Click += (s, ea) => { scroll.LineDown(); };
            
        }

        private void ShowPrompt(string str)
        {
            PromptWindow promptWindow = new PromptWindow();
            promptWindow.SetPromptText(str);
            promptWindow.ShowDialog();
        }

        /// <summary>
        /// 判断上一页和下一页按钮是否可用
        /// </summary>
        void btnEnable()
        {
            int c = 0, t = 0;
            // If either page text is not an integer, both buttons keep their current state.
            // Example: page 1 of 3 disables prev and enables next; page 3 of 3 enables prev and
            // disables next; page 0 of 0 disables both.
            if (int.TryParse(currentPage.Text, out c) && int.TryParse(TotalPage.Text, out t))
            {
                if (c <= 1)
                {
                    prevBtn.IsEnabled = false;
                }
                else
                {
                    prevBtn.IsEnabled = true;
                }
                if (c >= t)
                {
                    nextBtn.IsEnabled = false;
                }
                else
                {
                    nextBtn.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Runs whenever the page text's data context changes, so the buttons follow each new page
        /// binding.
        /// </summary>
        private void TextBlock_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.btnEnable();
        }

        public void InputCond(object sender, MouseButtonEventArgs e)
        {
            if (input is null)
            {
                input = new AnswerInput();
            }
            // Kept top-most so the input panel shows above this step's window.
            input.TopMost = true;
            input.InitViewParas("输入药品名查询", 0, "");
            this.searchInput.Text = input.GetResultText();
            this.findBtn.Focus();
        }

        private void drugs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        #region 药品详情
        private Trade.DTP.Entries.ResponeEntry.DrugDetail GetDrugDetail(string id)
        {
            // The trade service instance comes from the IoC factory, and each request is routed by
            // a service-name string and a method-name string.
            Trade.Interface.ITradeInterface tradeService = APP.IocFactory.TradeIocFactory.GetTradeServiceInstance() as Trade.Interface.ITradeInterface;
            Trade.DTP.Entries.RequestEntry.SpacReq req = new Trade.DTP.Entries.RequestEntry.SpacReq();
            req.goodsid = id;
            Trade.DTP.Entries.Result<Trade.DTP.Entries.ResponeEntry.DrugDetail> rsp = new Trade.DTP.Entries.Result<Trade.DTP.Entries.ResponeEntry.DrugDetail>();
            try
            {
                // rsp is passed by ref, so the call can replace it, including with null. The check
                // below covers both a null response and a missing data payload, and both cases
                // return null without logging.
                tradeService.ExcTrade<Trade.DTP.Entries.RequestEntry.SpacReq, Trade.DTP.Entries.Result<Trade.DTP.Entries.ResponeEntry.DrugDetail>>("DTPService", "spac", req, ref rsp);
                if (rsp != null && rsp.data != null)
                {
                    return rsp.data;
                }
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("DTP,获取药品详情失败", ex);
                return null;
            }
            return null;
        }
        #endregion

        #region 获取医生列表
        /// <summary>
        /// Adds at most one account to doctorAccounts: the first doctor with status 0, or else the
        /// status-1 doctor with the shortest queue. Returns false only when the response is null or
        /// empty or the call throws. The list must be non-null; otherwise the Add throws inside the
        /// try, and the method logs the error and returns false.
        /// </summary>
        public bool GetDoctorAccount(ref List<string> doctorAccounts)
        {
            Trade.Interface.ITradeInterface tradeService = APP.IocFactory.TradeIocFactory.GetTradeServiceInstance() as Trade.Interface.ITradeInterface;
            var req = new Trade.APPMWebService.Entries.RequestEntry.TokenIdParam();
            req.TokenId = Trade.RequestCachData.Instance.tokenId;
            Trade.APPMWebService.Entries.ResponseEntry.Result<List<Trade.APPMWebService.Entries.ResponseEntry.DoctorStatus>> rsp = new Trade.APPMWebService.Entries.ResponseEntry.Result<List<Trade.APPMWebService.Entries.ResponseEntry.DoctorStatus>>();
            try
            {
                tradeService.ExcTrade<Trade.APPMWebService.Entries.RequestEntry.TokenIdParam, Trade.APPMWebService.Entries.ResponseEntry.Result<List<Trade.APPMWebService.Entries.ResponseEntry.DoctorStatus>>>("APPMWebService", "getDTPDoctorStatus", req, ref rsp);
                if (rsp != null && rsp.result != null && rsp.result.Count > 0)
                {
                    foreach (var s in rsp.result)
                    {
                        if (s.status == 0)
                        {
                            doctorAccounts.Add(s.account);
                            return true;
                        }
                    }
                    // The strict < keeps the first doctor on a tie. Example: status-1 queues of 3,
                    // 1, 1 pick the second entry.
                    var min = int.MaxValue;
                    string minAccount = null;
                    foreach (var r in rsp.result)
                    {
                        if (r.status == 1 && r.queue < min)
                        {
                            min = r.queue;
                            minAccount = r.account;
                        }
                    }
                    if (minAccount != null)
                    {
                        doctorAccounts.Add(minAccount);
                        return true;
                    }

                    return true;
                }
                else
                {
                    SyreTia.Log.PelveNo.Instance.WriteLog("DTP,获取医生account失败 rsp==null||rsp.result==null||rsp.result.count==0");
                    return false;
                }
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("DTP,获取医生account失败", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the response holds no doctors, and also on a
        /// null response or an exception.
        /// </summary>
        public List<DoctorInfo> GetDoctor(List<string> doctorAccount)
        {
            Trade.Interface.ITradeInterface tradeService = APP.IocFactory.TradeIocFactory.GetTradeServiceInstance() as Trade.Interface.ITradeInterface;
            var req = new Trade.APPMWebService.Entries.RequestEntry.GetDoctorsDetailReq();
            req.TokenId = Trade.RequestCachData.Instance.tokenId;
            req.accounts = doctorAccount;
            Trade.APPMWebService.Entries.ResponseEntry.Result<List<DoctorInfo>> rsp = new Trade.APPMWebService.Entries.ResponseEntry.Result<List<DoctorInfo>>();
            try
            {
                tradeService.ExcTrade<Trade.APPMWebService.Entries.RequestEntry.GetDoctorsDetailReq, Trade.APPMWebService.Entries.ResponseEntry.Result<List<DoctorInfo>>>("APPMWebService", "GetDoctorsDetail", req, ref rsp);
                if (rsp != null && rsp.result != null && rsp.result.Count > 0)
                {
                    return rsp.result;
                }
                else
                {
                    SyreTia.Log.PelveNo.Instance.WriteLog("DTP,获取医生失败rsp == null || rsp.result == null || rsp.result.Count <= 0");
                    return null;
                }
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("DTP,获取医生失败", ex);
                return null;
            }
        }
        #endregion

        private void ShoppingCartBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes a still-active earlier cart window so only one is open; ShowDialog then
            // blocks this handler until the new window closes.
            if (selectedDrugsWindow != null && selectedDrugsWindow.IsActive)
            {
                selectedDrugsWindow.Close();
            }
            selectedDrugsWindow = new SelectedDrugsWindow();
            selectedDrugsWindow.ShowDialog();
        }

        private void ToConsult(List<ConfirmDrugItem> drugs)
        {
            // The drugs are copied into a new ObservableCollection, so later changes to the
            // message's list don't reach the stored resource.
            SetFlowResource("Drugs", new ObservableCollection<ConfirmDrugItem>(drugs));
            var doctorInfo = new DoctorInfo
            {
                type = 1
            };
            SetFlowResource("DoctorInfo", doctorInfo);

            // The skip condition and both flow resources are set before OnNextRequest, so they are
            // already in place when the next step is requested.
            ConditionNextSkip = "咨询";
            // The null-conditional skips the close when no cart window was ever created.
            selectedDrugsWindow?.Close();
            OnNextRequest();
        }
    }
}
