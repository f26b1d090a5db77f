/*
 * Department and doctor selection step. InitResource loads the store's supported drug
 * configuration, shows the system-assign button for leave-hospital business or when the flow
 * allows it, and restores doctor statuses passed in by the flow. Choosing a department checks
 * whether it is the mental-health category, whose id is fetched and cached for up to 12 hours, and
 * the result travels on as IsMentalBusiness. The consult, detail and system-assign buttons write
 * the doctor and related values into flow resources and set ConditionNextSkip before
 * OnNextRequest, so the next step can choose its branch.
 */
using DradaRio;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Prescription;
using DradaRio.Service;
using DradaRio.User;

using SyreTia.DataDefine;
using SyreTia.Log;

using GalaSoft.MvvmLight.Messaging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using DradaRio.Drug;
using DradaRio.Reader;
using DradaRio.Store;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using JalriNix.ViewModel;

using Fendavel.API.ConsultSDK;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Common;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using System.Linq.Expressions;
using LORVETRO.Trade.APPMWebService.Entries;

namespace JalriNix
{
    /// <summary>
    /// SpecialSelectDoctorControl.xaml 的交互逻辑
    /// </summary>
    public partial class SpecialSelectDoctorControl : StepNodeBase, IClearExtra
    {
        /// <summary>
        /// Keeps UserControl_Loaded from adding the scroll handlers again each time the control is
        /// reloaded.
        /// </summary>
        private bool firstLoad = true;
        private CertificateWindow cw = null;

        /// <summary>
        /// Taken from the DataContext set up in XAML; detail navigation reads its Diseases list and
        /// SelectedIndex.
        /// </summary>
        private SpecialSelectDoctorVM vm;
        /// <summary>
        /// 上次请求获取心理科classifyid的时间
        /// </summary>
        private DateTime lastGetClassifyIDTime = DateTime.Now;
        /// <summary>
        /// 判断是不是心理业务,目前用于判断医生是否从心理科室情况进行标注.
        /// </summary>
        private bool IsMentalBusiness = false;
        public SpecialSelectDoctorControl()
        {
            InitializeComponent();

            try
            {
                vm = this.DataContext as SpecialSelectDoctorVM;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex);
            }
        }


        /// <summary>
        /// When IsChengDuInsuranceBusiness is set, a consultation needs
        /// IsUseMedicalInsuranceCommonDrugs on and a positive virtualMedicalInsuranceChainId, which
        /// InitResource copies from the store configuration. Otherwise the user is prompted and the
        /// flow returns.
        /// </summary>
        private void btnConsult_Click(object sender, RoutedEventArgs e)
        {
            //获取门统业务医保药品通用清单是否可以正常获取
            if (ConsultBusinessDmn.Instance.IsChengDuInsuranceBusiness
              && (!StoreInfoDmn.Instance.IsUseMedicalInsuranceCommonDrugs|| StoreInfoDmn.Instance.virtualMedicalInsuranceChainId<=0))
            {
                //没有配置好
                PromptWindow2.Instance.SetPromptText("门统专区业务必须要配置好医保药品通用清单，才能咨询！", null, null, null);
                PelveNo.Instance.WriteLog("门统专区业务发起咨询，IsUseMedicalInsuranceCommonDrugs为否，没有配置好医保药品通用清单,提示用户并退出。");
                //退出
                this.OnReturnRequest();
                // Returning here leaves the doctor flow resources untouched.
                return;
            }
            else
            {
                Button btn = sender as Button;
                DoctorInfo di = btn.Tag as DoctorInfo;
                //设置医生inforesource
                this.SetFlowResource("IsMentalBusiness", IsMentalBusiness);
                this.SetFlowResource("DoctorInfo", di);
                // ExpertlistPage marks a doctor picked from this list; the assign button sets
                // SystemAssignDoctor instead.
                this.SetFlowResource("ConsultSdkFindDoctorType", ConsultSdkFindDoctorType.ExpertlistPage);
                OnNextRequest();
            }
        }

        /// <summary>
        /// For mental-health business the passed doctor is replaced by a new DoctorInfo whose
        /// account is the joined online account string. If that string is null or empty the account
        /// stays unset, and the empty DoctorInfo is still stored.
        /// </summary>
        private void SetDoctor(DoctorInfo doctor)
        {
            if (this.IsMentalBusiness)
            {
                doctor = new DoctorInfo();
                string dAccounts = this.GetOnlineMentalDoctorAccounts();
                if (!string.IsNullOrEmpty(dAccounts))
                    doctor.account = dAccounts;
            }
            this.SetFlowResource("DoctorInfo", doctor);
        }

        /// <summary>
        /// 获取所有心理科室在线医生账号
        /// </summary>
        private string GetOnlineMentalDoctorAccounts()
        {
            // Accounts a, b and c give "a|b|c". An empty list gives an empty string, and an
            // exception is logged and gives null.
            try
            {
                List<string> accounts = DoctorDmn.Instance.GetCurrentDoctorOnlineAccounts();
                StringBuilder accountsStr = new StringBuilder();
                for (int i = 0; i < accounts.Count; i++)
                {
                    accountsStr.Append(accounts[i]);
                    // The separator goes only between items, never after the last.
                    if (i != accounts.Count - 1)
                        accountsStr.Append("|");
                }
                return accountsStr.ToString();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("SpecialSelectDoctorControl SetDoctor ", ex);
            }
            return null;
        }

        /// <summary>
        /// 查看专家职称证书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CertificateButton_Click(object sender, RoutedEventArgs e)
        {
            // Only shows the certificate; unlike the detail button it changes no flow resources.
            Button btn = sender as Button;
            DoctorInfo di = btn.Tag as DoctorInfo;
            cw = new CertificateWindow(di);
            cw.ShowDialog();
        }

        /// <summary>
        /// 查看个人简介
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoctorDetailButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DoctorInfo doctor = btn.Tag as DoctorInfo;
            // The detail step receives the doctor, the selected department's id and name, and the
            // mental flag; ConditionNextSkip picks the doctor-detail branch.
            this.SetFlowResource("DoctorInfo", doctor);
            this.SetFlowResource("DiseasesId", vm.Diseases[vm.SelectedIndex].id);
            this.SetFlowResource("DiseasesName", vm.Diseases[vm.SelectedIndex].name);
            this.SetFlowResource("IsMentalBusiness", IsMentalBusiness);
            this.ConditionNextSkip = "医生详情";
            OnNextRequest();
        }

        /// <summary>
        /// Only the mental-health entry shows the consultation notice and, when kUserValidate is 1,
        /// the phone dialog. Every other entry advances straight away.
        /// </summary>
        public void OnConsult()
        {
            //执行用户是否验证窗体的弹出与用户信息输入是否繁盛的操作
            if (HomePage.Entry == EntryType.Mentality)
            {
                UserNotes4 un4 = new UserNotes4();
                if (!un4.ShowDialog().Value)
                {
                    return;
                }

                if (UserInfoDmn.kUserValidate == 1)
                {
                    InputWindow inputWindow = new InputWindow(InputWindowType.MobilePhone);
                    bool umRst = inputWindow.ShowDialog().Value;
                    if (!umRst)
                    {
                        return;
                    }
                }
            }
            else
            {
                OnNextRequest();
            }
        }
        
        /// <summary>
        /// Closes any open certificate dialog when the control is unloaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.ClearExtraWindow();
        }

        /// <summary>
        /// Only the certificate dialog is kept in a field; the notice and phone dialogs in
        /// OnConsult are locals and are not closed here.
        /// </summary>
        public void ClearExtraWindow()
        {
            this.cw?.Close();

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The ScrollViewer named scroll comes from the list box template, which is applied by
            // the time the control is loaded. Handling ManipulationBoundaryFeedback stops touch
            // panning past the list's end from moving the window, and the up and down buttons
            // scroll one line each.
            if (firstLoad)
            {
                firstLoad = false;
                var scroll = listBox.Template.FindName("scroll", listBox) as ScrollViewer;
                scroll.ManipulationBoundaryFeedback += new EventHandler<System.Windows.Input.ManipulationBoundaryFeedbackEventArgs>((s, ea) => ea.Handled = true);
                btnScrollUp.Click += new RoutedEventHandler((s, ea) => scroll.LineUp());
                btnScrollDown.Click += new RoutedEventHandler((s, ea) => scroll.LineDown());
            }
        }

       

        /// <summary>
        /// The business cost type is read from the flow under Reader.CONTROL_COST_TYPE_KEY, and the
        /// current value is kept as the default.
        /// </summary>
        public override void InitResource()
        {
            //动作前资源的预先配置
            ControlCostDmn.Instance.BusinessControlCostType = StepNodeUtil.GeIntFlowValue(this, Reader.CONTROL_COST_TYPE_KEY, ControlCostDmn.Instance.BusinessControlCostType);
            //获取当前门店支持的药品清单

            try
            {
                StoreSupportCfg entity = new StoreSupportCfg();
                // entity is filled through ref, and 0 means success. Any other result or an
                // exception shows the prompt and returns the flow.
                var result = DradaRio.Service.APPMWebService.Instance.GetStoreSupportCfg(ref entity);
                if (result == 0)
                {
                    StoreInfoDmn.Instance.SupportCfgList = entity.codeList;
                    StoreInfoDmn.Instance.VirtChainId = entity.virtualChainId;
                    StoreInfoDmn.Instance.virtualMedicalInsuranceChainId = entity.virtualMedicalInsuranceChainId;
                }
                else
                {
                    PromptWindow4.Instance2.SetPromptText("获取药品清单数据失败,请重新发起咨询!");
                    // Returning here also skips base.InitResource and the init message, while the
                    // catch path below still runs them.
                    OnReturnRequest();
                    return;
                }
                // Visible for leave-hospital business whatever the flow flag says, otherwise only
                // when the flow resource IsCanSystemAssignDoctor is "1".
                systemAssignDoctorBtn.Visibility = ConsultBusinessDmn.Instance.BusinessKey == BusinessTypeDmn.typeLeaveHospital || IsCanSystemAssignDoctor ? Visibility.Visible : Visibility.Collapsed;
                // Statuses handed over by the flow replace the shared DoctorDmn list; a null or
                // empty list leaves that list as it is.
                if (this.doctorStatuses != null && this.doctorStatuses.Count > 0)
                    DoctorDmn.Instance.DoctorStatuses = this.doctorStatuses;
            }
            catch
            {
                PromptWindow4.Instance2.SetPromptText("获取药品清单数据失败,请重新发起咨询!");
                OnReturnRequest();
            }
            base.InitResource();
            
            // Sends an empty string under the token SpecialSelectDoctorInitResource so listeners
            // registered for that token can react once the step is set up.
            Messenger.Default.Send("", "SpecialSelectDoctorInitResource");
        }

        /// <summary>
        /// Reads the DoctorStatuses flow resource; gives null when it is missing, of another type,
        /// or reading it throws.
        /// </summary>
        public List<DoctorStatus> doctorStatuses
        {
            get
            {
                List<DoctorStatus> doctorStatuses = null;
                try
                {
                    var data = GetFlowResource("DoctorStatuses");
                    if (data != null)
                        doctorStatuses = data as List<DoctorStatus>;
                }
                catch (Exception ex)
                {

                }
                return doctorStatuses;
            }
        }

        /// <summary>
        /// True only when the flow resource's text is exactly "1"; a missing value, other text or
        /// an exception gives false.
        /// </summary>
        private bool IsCanSystemAssignDoctor
        {
            get
            {
                bool result = false;
                try
                {
                    var data = GetFlowResource("IsCanSystemAssignDoctor");
                    if (data?.ToString() == "1")
                        result = true;
                }
                catch
                {

                }
                return result;
            }
        }


        /// <summary>
        /// The department index is written after base.ClearResource and is -1 when nothing is
        /// selected.
        /// </summary>
        public override void ClearResource()
        {
            base.ClearResource();
            //每次发起咨询的时候 都记录下 员工选择的擅长问题
            this.SetFlowResource("dept_selectId", listBox.SelectedIndex);
        }
        public override void TimeNotifyEvent(int iTime)
        {
            // Only echoes the tick value to the console.
            Console.WriteLine(iTime);
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reset first, so a failed id fetch or a null id leaves the department treated as not
            // mental-health.
            IsMentalBusiness = false;
            
            try
            {
                var diseaseClassifyItem = listBox.SelectedItem as APPMWebService.DiseaseClassify;
                // GetMentalDiseaseClassifyID throws on failure, so the timestamp is only refreshed
                // after a successful fetch, and a failed one is retried on the next selection.
                if (this.IsNeedGetClassifyIDOrTimeOut())
                {
                    StoreInfoDmn.Instance.mentalDiseaseClassifyID = GetMentalDiseaseClassifyID();
                    lastGetClassifyIDTime = DateTime.Now;
                }
                if (!string.IsNullOrEmpty(StoreInfoDmn.Instance.mentalDiseaseClassifyID))
                {
                    // Compares the cached id with the selected item's id as text; a null selection
                    // passes null to Equals and gives false.
                    this.IsMentalBusiness = StoreInfoDmn.Instance.mentalDiseaseClassifyID.Equals(diseaseClassifyItem?.id.ToString());
                }
                else
                    PelveNo.Instance.WriteLog("SpecialSelectDoctorControl listBox_SelectionChanged mentalDiseaseClassifyID==null");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("SpecialSelectDoctorControl listBox_SelectionChanged", ex);
            }
        }
        /// <summary>
        /// 是否需要重新获取心理科classifyid或者请求已经超时
        /// </summary>
        /// <returns></returns>
        private bool IsNeedGetClassifyIDOrTimeOut()
        {
            // Elapsed time since the last successful fetch, or since the control was built if none
            // has succeeded yet.
            var time = DateTime.Now - lastGetClassifyIDTime;
            //请求处理尚未结束
            if (time.Seconds <= 0)
                return true;
            //已经过去 12 小时
            if (time.TotalHours >= 12)
                return true;
            // An empty cache always forces a fetch, whatever the elapsed time.
            if (string.IsNullOrEmpty(StoreInfoDmn.Instance.mentalDiseaseClassifyID))
                return true;
            return false;
        }

        /// <summary>
        /// Runs the getPsychiatryId trade with a new TokenIdParam. Result code 0 returns the id
        /// text; any other code throws, and listBox_SelectionChanged logs it.
        /// </summary>
        private string GetMentalDiseaseClassifyID()
        {
            ITradeInterface tradeRef = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam request = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam();
            LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<string> response = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<string>();
            tradeRef.ExcTrade(ConstString.WebServiceTagName, "getPsychiatryId", request, ref response);
            if (response.resultCode == 0)
                return response.result;
            else
                throw new Exception("接口没有获取到“疾病分类->精神疾病科id”");
        }

        /// <summary>
        /// When doctor statuses are loaded, they are stored as a flow resource first, because the
        /// account string is built from the doctorStatuses property, which reads that resource
        /// back. The flow then gets that DoctorInfo and the SystemAssignDoctor find type and takes
        /// the existing-doctors branch. Otherwise it takes the branch that fetches doctors again.
        /// </summary>
        private void SystemAssignDoctorBtn_Click(object sender, RoutedEventArgs e)
        {
            //有医生的情况
            if (DoctorDmn.Instance.DoctorStatuses != null && DoctorDmn.Instance.DoctorStatuses.Count > 0)
            {
                //用资源保存医生账号 
                SetFlowResource("DoctorStatuses", DoctorDmn.Instance.DoctorStatuses);
                //设置选中的医生用于存储流程初始状态
                DoctorInfo doctorInfo = new DoctorInfo();
                //赋值医生账号字符串
                doctorInfo.account = DradaRio.Service.APPMWebService.Instance.GetDoctorAccountStrBy(this.doctorStatuses);
                SetFlowResource("DoctorInfo", doctorInfo);
                //后置条件设置
                this.SetFlowResource("ConsultSdkFindDoctorType", ConsultSdkFindDoctorType.SystemAssignDoctor);
                this.ConditionNextSkip = "系统分配医生-已有医生";
            }
            else
            {
                this.ConditionNextSkip = "系统分配医生-重新获取医生";
            }
            this.OnNextRequest();
        }
    }
}
