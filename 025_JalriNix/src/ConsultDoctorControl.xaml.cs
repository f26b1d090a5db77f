/*
 * Drives the doctor-selection step of a consultation flow: the user picks a disease category from
 * a list and then a doctor, a doctor's details, or a combined multi-doctor entry. Each choice
 * writes the doctor, the disease and the mental-business flag into flow resources. It then
 * rebuilds the shared online-doctor list on DoctorDmn.Instance, sets ConditionNextSkip to pick the
 * branch, and calls OnNextRequest. InitResource sends the multi-doctor flag to the view model
 * through the Messenger before the list is used, and ClearResource saves the selected index and
 * tells the view model to clear. A multi-value converter decides whether a row gets the
 * multi-doctor look.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LORVETRO.UI.StepNode;
using DradaRio;
using DradaRio.Business;
using DradaRio.Store;
using DradaRio.User;
using LORVETRO.UI.View;
using SyreTia.Log;
using System.Linq;
using SyreTia.DataDefine;
using System.Text;
using System.Windows.Input;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.Trade.APPMWebService.Entries;
using GalaSoft.MvvmLight.Messaging;
using JalriNix.ViewModel;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.APP.IocFactory;



namespace JalriNix
{
    /// <summary>
    /// 医院部门选择
    /// </summary>
    public partial class ConsultDoctorControl : StepNodeBase, IClearExtra
    {
        #region 字段
        /// <summary>
        /// Kept so the certificate dialog opened by CertificateButton_Click stays referenced while
        /// it is shown.
        /// </summary>
        private CertificateWindow cw;

        /// <summary>
        /// View model taken from the DataContext that the XAML sets; SetDataBeforeGoToNextNode
        /// reads its Diseases and SelectedIndex.
        /// </summary>
        private ConsultDoctorVM vm;

        #region 是否能多医生会诊

        /// <summary>
        /// Read on each access from the flow resource; only the exact string "1" enables it, and a
        /// missing value or any exception gives false.
        /// </summary>
        private bool isEnableMultiDoctor
        {
            get
            {
                bool result = false;

                try
                {
                    object obj = base.GetFlowResource("IsEnableMultiDoctor");
                    string isEnableString = obj != null ? obj.ToString() : null;//获取是否能进多医生会诊
                    if (isEnableString == "1") result = true;
                }
                catch { }


                return result;
            }
        }

        /// <summary>
        /// 多医生入口特殊病种的ID集合
        /// </summary>
        private long[] specialDiseaseIDs = new long[] { 3, 6, 7 };
        #endregion

        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public ConsultDoctorControl()
        {
            this.InitializeComponent();

            try
            {
                // The as-cast leaves vm null if the DataContext is of another type, and later
                // disease lookups would then throw.
                vm = this.DataContext as ConsultDoctorVM;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex);
            }
        }

        #region Event Func
        /// <summary>
        /// 选择该医生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConsult_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Each row's button carries its DoctorInfo in Tag, so the handler knows which doctor
            // was pressed.
            DoctorInfo doctorinfo = btn.Tag as DoctorInfo;
            // Flow resources must be written before OnNextRequest so the next step can read them.
            SetDataBeforeGoToNextNode(doctorinfo);

            // Rebuilds the shared doctor list from the doctors currently online; the converter
            // returns null for an empty list, hence the null check.
            DradaRio.Doctor.DoctorDmn.Instance.doctors = DoctorInfosToDoctorDatas(DradaRio.Doctor.DoctorDmn.Instance.GetOnlineDoctor(DradaRio.Doctor.DoctorListDmn.Instance.GetCurrentDoctorList()));
            if (DradaRio.Doctor.DoctorDmn.Instance.doctors == null || DradaRio.Doctor.DoctorDmn.Instance.doctors.Count == 0)
            {
                PelveNo.Instance.WriteLog("doctors为空,btnConsult_Click");
            }

            // ConditionNextSkip names the branch the flow takes next, here the cost and usage
            // check.
            ConditionNextSkip = "检查费用和使用情况";
            OnNextRequest();
        }

        private void SetDoctor(DoctorInfo doctor)
        {
            // For psychiatry the chosen doctor is replaced by a blank DoctorInfo whose account
            // lists every online mental-health doctor; if that list is empty, account keeps its
            // default.
            if (ConsultBusinessDmn.Instance.IsCurPsychiatry)
            {
                doctor = new DoctorInfo();
                string mentalDoctors = GetOnlineMentalDoctorAccounts();
                if (!string.IsNullOrEmpty(mentalDoctors)) doctor.account = mentalDoctors;
            }
                base.SetFlowResource("DoctorInfo", doctor);
        }

        /// <summary>
        /// 获取当前会诊科室在线精神科医生
        /// </summary>
        /// <returns></returns>
        private string GetOnlineMentalDoctorAccounts()
        {
            try
            {
                List<string> accounts = DradaRio.Doctor.DoctorDmn.Instance.GetCurrentDoctorOnlineAccounts();
                StringBuilder accountSb = new StringBuilder();
                // Joins accounts with "|" and adds no trailing separator, e.g. ["a","b","c"] gives
                // "a|b|c"; an empty list gives "".
                for (int i = 0; i < accounts.Count; i++)
                {
                    accountSb.Append(accounts[i]);
                    if (i != accounts.Count - 1) accountSb.Append("|");                  
                }
                return accountSb.ToString();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConsultDoctorControl SetDoctor ", ex);
                // Null on failure, which the caller treats like an empty result.
                return null;
            }
        }

        /// <summary>
        /// 查看医生证件照
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CertificateButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DoctorInfo doctorinfo = btn.Tag as DoctorInfo;
            cw = new CertificateWindow(doctorinfo);
            // ShowDialog blocks until the certificate window closes.
            cw.ShowDialog();
        }
        private void DoctorDetailButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DoctorInfo doctorinfo = btn.Tag as DoctorInfo;
            SetDataBeforeGoToNextNode(doctorinfo);

            // Same refresh as the consult button, so the details step sees the current online
            // doctors.
            DradaRio.Doctor.DoctorDmn.Instance.doctors = DoctorInfosToDoctorDatas(DradaRio.Doctor.DoctorDmn.Instance.GetOnlineDoctor(DradaRio.Doctor.DoctorListDmn.Instance.GetCurrentDoctorList()));
            if (DradaRio.Doctor.DoctorDmn.Instance.doctors == null || DradaRio.Doctor.DoctorDmn.Instance.doctors.Count == 0) 
            {
                PelveNo.Instance.WriteLog("doctors为空,DoctorDetailButton_Click");
            }

            ConditionNextSkip = "医生详情";
            OnNextRequest();
        }
        #endregion
        private void SetDataBeforeGoToNextNode(DoctorInfo doctorinfo)
        {
            base.SetFlowResource("DoctorInfo", doctorinfo);
            // Stored as "1" or null instead of a bool on the shared business object.
            ConsultBusinessDmn.Instance.isUseDpmtId = doctorinfo.isUseDpmtId ? "1" : null;
            // Throws if SelectedIndex is outside Diseases, e.g. -1 when nothing is selected.
            base.SetFlowResource("DiseasesId", vm.Diseases[vm.SelectedIndex].id);//问诊病情选项Id
            base.SetFlowResource("DiseasesName", vm.Diseases[vm.SelectedIndex].name);//问诊病情选项名称
            base.SetFlowResource("IsMentalBusiness", ConsultBusinessDmn.Instance.IsCurPsychiatry);
        }

        /// <summary>
        /// 确定后的动作
        /// </summary>
        /// <remarks>用户点击"咨询医生"按键的动作、老年版的动作</remarks>
        public void OnConsult()
        {
            // In this branch the method ends after the dialogs; only the other branch calls
            // OnNextRequest here.
            if (HomePage.Entry == EntryType.LaoNian)
            {
                UserNotes4 win = new UserNotes4();

                // Value of the nullable result; false means the notes dialog was dismissed, so
                // nothing proceeds.
                if (!win.ShowDialog().Value)
                    return;

                // When kUserValidate is 1 a phone-key input dialog must also succeed.
                if (UserInfoDmn.kUserValidate == 1)
                {
                    InputWindow iwin = new InputWindow(InputWindowType.PhoneAkey);

                    bool ret = iwin.ShowDialog().Value;

                    if (!ret)
                    {
                        //验证失败后返回
                        return;
                    }
                }
            }
            else
            {
                OnNextRequest();
            }          
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private bool firstLoad = true;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree; the flag keeps the
            // scroll handlers from being attached twice, which would scroll twice per click.
            if (firstLoad)
            {
                firstLoad = false;

                // Finds the ScrollViewer named "scroll" in the list box template; a template
                // without it would make scroll null.
                var scroll = listBox.Template.FindName("scroll", listBox) as ScrollViewer;

                // Marking boundary feedback handled stops the window from shifting when a touch
                // scroll reaches the end of the list.
                scroll.ManipulationBoundaryFeedback += (s, ea) => ea.Handled = true;

                btnScrollUp.Click += (s, ea) => scroll.LineUp();

                btnScrollDown.Click += (s, ea) => scroll.LineDown();
            }
        }

        public override void InitResource()
        {
            base.InitResource();

            ConsultDoctorInitData data = new ConsultDoctorInitData();
            // The view model gets the flag through the "ConsultDoctorInitResource" message token,
            // not by reading flow resources itself.
            data.IsEnableMultiDoctor = isEnableMultiDoctor;
            Messenger.Default.Send<ConsultDoctorInitData>(data, "ConsultDoctorInitResource");

            // Resets the find-doctor settings so a multi-department choice from an earlier pass
            // does not carry over.
            base.SetFlowResource("IsCanUseFindDoctorType", null);
            base.SetFlowResource("ConsultSdkFindDoctorType", ConsultSdkFindDoctorType.Empty);


            // 此处获取方便后面判断重试问题
            ControlCostDmn.Instance.BusinessControlCostType = LORVETRO.UI.View.Common.StepNodeUtil.GeIntFlowValue(this, "ControlCostType", ControlCostDmn.Instance.BusinessControlCostType);
        }

        public override void ClearResource()
        {
            base.ClearResource();

            // Saves the selected row index, -1 if none, so it can be read back from the flow.
            base.SetFlowResource("dept_selectId", listBox.SelectedIndex);

            Messenger.Default.Send<object>(null, "ConsultDoctorClearResource");

            PromptWindow4.CloseAll();
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
               
                APPMWebService.DiseaseClassify curDu = listBox.SelectedItem as APPMWebService.DiseaseClassify;

                // Fetches the mental-disease classify ID when it is missing or stale; the
                // timestamp moves only after a successful fetch.
                if (IsNeedGetClassifyIDOrTimeOut())
                {
                    StoreInfoDmn.Instance.mentalDiseaseClassifyID = GetMentalDiseaseClassifyID();
                    lastGetClassifyIDTime = DateTime.Now;
                }

                // Logs when the ID is still empty after this pass, for example after a failed
                // fetch.
                if (string.IsNullOrEmpty(StoreInfoDmn.Instance.mentalDiseaseClassifyID)) PelveNo.Instance.WriteLog("ConsultDoctorControl listBox_SelectionChanged mentalDiseaseClassifyID==null");
                   
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConsultDoctorControl listBox_SelectionChanged", ex);
            }
        }

        /// <summary>
        /// Starts at construction time, so the first check comes soon after and the fetch then
        /// depends on the rules below.
        /// </summary>
        DateTime lastGetClassifyIDTime = DateTime.Now;
        private bool IsNeedGetClassifyIDOrTimeOut()
        {
            TimeSpan timeSpan = DateTime.Now - lastGetClassifyIDTime;
            // Seconds is the seconds component (0–59) of the span, not its total, so 0.4 s and 3
            // min 0.2 s both read 0 and return true; 12 total hours also returns true.
            if (timeSpan.Seconds <= 0
                || timeSpan.TotalHours >= 12) //超过12小时后重新获取
            {
                return true;
            }
            else if (string.IsNullOrEmpty(StoreInfoDmn.Instance.mentalDiseaseClassifyID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取精神科疾病分类ID
        /// </summary>
        /// <returns></returns>
        private string GetMentalDiseaseClassifyID()
        {
            ITradeInterface ctx = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam tokenEntry = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam();
            LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<string> result = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<string>();
            // Calls the getPsychiatryId trade on APPMWebService with a token parameter; the result
            // comes back through the ref argument.
            ctx.ExcTrade<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam, LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<string>>("APPMWebService", "getPsychiatryId", tokenEntry, ref result);
            // Result code 0 means success; anything else throws, and listBox_SelectionChanged
            // catches and logs it.
            if (result.resultCode == 0)
            {
                return result.result;
            }
            throw new Exception("接口没有获取到“疾病分类->精神疾病科id”");
        }

        /// <summary>
        /// 清除弹窗
        /// </summary>
        public void ClearExtraWindow()
        {
     
        }

        #region 多医生入口按钮
        /// <summary>
        /// 多医生入口按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MultiDoctro_Entrance_MouseDown(object sender, MouseButtonEventArgs e)
        {
            List<DoctorInfo> doctorInfos = DradaRio.Doctor.DoctorDmn.Instance.GetOnlineDoctor(DradaRio.Doctor.DoctorListDmn.Instance.GetCurrentDoctorList());
            string doctorAccounts = DradaRio.Doctor.DoctorDmn.Instance.GetAccountsStr(DradaRio.Doctor.DoctorDmn.Instance.GetDoctorAccounts(doctorInfos));
            
            // An empty account string or an empty doctor list shows a prompt and leaves every flow
            // resource unchanged.
            if (string.IsNullOrEmpty(doctorAccounts) || doctorInfos == null || doctorInfos.Count == 0)
            {
                PromptWindow4.Instance.SetPromptText("没有医生在线！");
                return;
            }
            else 
            {
                DradaRio.Doctor.DoctorDmn.Instance.doctors = DoctorInfosToDoctorDatas(doctorInfos);
                //使用多科协诊
                DoctorInfo doctorinfo = new DoctorInfo();
                doctorinfo.account = doctorAccounts;
                // Takes isUseDpmtId from the first online doctor only.
                doctorinfo.isUseDpmtId = doctorInfos[0].isUseDpmtId;
                SetDataBeforeGoToNextNode(doctorinfo);                              
                //让会诊选择医生页面直接跳转执行查找医生，不显示在医生列表
                base.SetFlowResource("IsCanUseFindDoctorType", "1");
                base.SetFlowResource("ConsultSdkFindDoctorType", ConsultSdkFindDoctorType.MultiDepartments);
                // Sets iscover to 1 on the shared doctor object, marking this path as the
                // multi-doctor entry.
                DradaRio.Doctor.DoctorDmn.Instance.iscover = 1;
                ConditionNextSkip = "检查费用和使用情况";
                OnNextRequest();
            }
        }

        private List<SyreTia.DataDefine.Entity.DoctorData> DoctorInfosToDoctorDatas(List<DoctorInfo> infos)
        {
            // Returns null rather than an empty list, so callers check for both.
            if (infos == null || infos.Count == 0) return null;
            // Copies only account, department list and hospital ID into each DoctorData.
            return infos.ConvertAll<SyreTia.DataDefine.Entity.DoctorData>(info =>
            {
                SyreTia.DataDefine.Entity.DoctorData data = new SyreTia.DataDefine.Entity.DoctorData();
                data.account = info.account;
                data.dpmtIdList = info.dpmtIdList;
                data.ybHospitalId = info.ybHospitalId;
                return data;
            });
        }

        #endregion
    }

    /// <summary>
    /// 会诊界面医生列表控件：TextBlock： 是否多医生转诊背景色转换类
    /// </summary>
    public class MultiDoctorEnableConvert : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Expects four bound values in order: the feature flag, the multi-doctor marker, the row's
        /// doctor and the whole doctor list. It returns true only for the first doctor in the list
        /// when both flags are set.
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (values == null || values.Length < 4)
                    return false;

                //values[0]：代表是否启用多医生会诊
                bool isEnableMutiDoctor = (bool)values[0];
                if (!isEnableMutiDoctor) return false;

                //values[1]：代表是否是多医生转诊
                int isMutiDoctor = (int)values[1];
                if (isMutiDoctor != 1) return false;

                //医生
                DoctorInfo doctorInfo = (DoctorInfo)values[2];
                if (doctorInfo == null) return false;

                //医生列表
                System.Collections.ObjectModel.Collection<DradaRio.DoctorInfo> doctorInfos = values[3] as System.Collections.ObjectModel.Collection<DradaRio.DoctorInfo>;
                if (doctorInfos == null || doctorInfos.Count == 0) return false;
                // Only the list's first entry matches, e.g. the row for doctorInfos[0] returns
                // true and every other row returns false.
                if (!doctorInfo.Equals(doctorInfos[0])) return false;

                return true;
            }
            catch (Exception)
            {
                // Any cast failure, such as a null or wrongly typed value, also gives false.
                return false;
            }
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way binding only; converting back always throws.
            throw new System.NotImplementedException("PartyNumberConverter 不能反向绑定");
        }
    }
}
