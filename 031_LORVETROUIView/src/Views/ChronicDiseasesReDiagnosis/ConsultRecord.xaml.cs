/*
 * Code-behind for the chronic-disease re-diagnosis record list. It opens purchase-registration and
 * consultation-detail windows and starts a new consultation from a chosen record. Other views
 * reach it through Messenger tokens registered in the constructor, and row or button clicks reach
 * it through each element's Tag, which holds the record. Consult decides whether the record's own
 * doctor can take the consultation or whether another online doctor must be matched, then writes
 * the flow resources the next step reads. The buyWindow and detailsWindow fields track the open
 * child windows, so at most one of each stays open and ClearResource can close them when the step
 * is left.
 */
using System;
using System.Collections.Generic;
using DradaRio.Business;
using System.Windows;
using System.Windows.Input;
using SyreTia.Log;
using GalaSoft.MvvmLight.Messaging;
using DradaRio;
using DradaRio.User;
using LORVETRO.UI.StepNode;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using SearchPicRsp = LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.SearchPicRsp;
using DradaRio.Service;

namespace LORVETRO.UI.View.Views.ChronicDiseasesReDiagnosis
{
    /// <summary>
    /// ConsultRecord.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultRecord : StepNodeBase
    {
        /// <summary>
        /// Each registration is keyed by both this instance and a token, so only senders that use
        /// the same token string reach these handlers.
        /// </summary>
        public ConsultRecord()
        {
            InitializeComponent();

            //选择挂号记录
            Messenger.Default.Register<ConsultRecordItem>(this, "ChronicDiseaseToConsult", Consult);
            //左侧点击慢病复诊刷新list
            Messenger.Default.Register<string>(this, "ConsultDetailsViewModel", OnPrompt);
            //没有咨询记录点击慢病复诊刷新list
            Messenger.Default.Register<string>(this, "NoHaveConsultRecord", OnNoHaveConsultRecord);
            Messenger.Default.Register<SearchPicRsp>(this, "ShowRegisterInfo", ShowRegisterInfo);
        }

        /// <summary>
        /// buyWindow and detailsWindow are replaced each time a new one is opened, and the old one
        /// is closed first through CloseWindow or an inline check.
        /// </summary>
        private RegisterForPurchase buyWindow;
        private ConsultDetails detailsWindow;
        private ChronicDiseasesPromptWindow noDoctorPrompt;
        private ReminderOfArrearsWindow feeReminderWindow;
        private PackageFeeReminderWindow usedCountReminderWindow;

        //关闭购药登记、问药详情窗口
        private void CloseWindow()
        {
            // IsLoaded is checked so that Close is called only on a window that is still loaded; a
            // window the user already closed is simply left alone.
            if (buyWindow != null)
            {
                if (buyWindow.IsLoaded)
                {
                    buyWindow.Close();
                }
            }
            if (detailsWindow != null)
            {
                if (detailsWindow.IsLoaded)
                {
                    detailsWindow.Close();
                }
            }
        }

        /// <summary>
        /// Called when a prescription result arrives under "ShowRegisterInfo". It closes any open
        /// buy or details window before showing a purchase window preloaded with that response.
        /// </summary>
        public void ShowRegisterInfo(SearchPicRsp rsp)
        {
            CloseWindow();
            buyWindow = new RegisterForPurchase(rsp) ;
            buyWindow.Show();
        }

        public void ShowConsultDetails(SearchPicRsp rsp)
        {
            CloseWindow();
            detailsWindow = new ConsultDetails();
            detailsWindow.prescriptionRsp = rsp;
            detailsWindow.Show();
        }

        //医生不在线提示
        public void OnPrompt(string pstr)
        {
            PromptWindow2.Modalinstance.SetPromptText(pstr, true, "确定");

        }
        /// <summary>
        /// 点击慢病复诊 没有咨询记录
        /// </summary>
        /// <param name="pstr"></param>
        public void OnNoHaveConsultRecord(string pstr)
        {
        }
        #region 点击购药事件
        private void buyBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FrameworkElement element = sender as FrameworkElement;
                var consultItem = element.Tag as LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.ConsultRecordItem;
                if (consultItem != null)
                {
                    // Only an earlier buy window is closed here, so a details window opened before
                    // stays open. The window starts without a prescription response, and the
                    // record is broadcast under "ConsultRecordItemSelect" after the window is
                    // shown.
                    if (buyWindow != null)
                    {
                        if (buyWindow.IsLoaded)
                        {
                            buyWindow.Close();
                        }
                    }
                    buyWindow = new RegisterForPurchase(null);
                    buyWindow.Show();
                    Messenger.Default.Send(consultItem, "ConsultRecordItemSelect");
                }
                else
                {
                    PromptWindow2.Modalinstance.SetPromptText("获取数据失败!", true, "确定");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConsultRecord.xaml.cs consultBtn_Click() ", ex);
                PromptWindow2.Modalinstance.SetPromptText("获取数据失败!", true, "确定");
            }
        }
        #endregion
        /// <summary>
        /// When the step is left, every child window this view opened is closed. The two reminder
        /// windows are closed only while IsActive is true, and the null-conditional check skips
        /// windows that were never created.
        /// </summary>
        public override void ClearResource()
        {
            base.ClearResource();
            if (buyWindow != null)
            {
                if (buyWindow.IsLoaded)
                {
                    buyWindow.Close();
                }
            }
            if (detailsWindow != null)
            {
                if (detailsWindow.IsLoaded)
                {
                    detailsWindow.Close();
                }
            }
            if (usedCountReminderWindow?.IsActive == true)
            {
                usedCountReminderWindow.Close();
            }
            if (feeReminderWindow?.IsActive == true)
            {
                feeReminderWindow.Close();
            }
        }
        #region 点击某行
        /// <summary>
        /// A row click opens a fresh details window and broadcasts the row's record, replacing any
        /// open buy or details window.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {


                FrameworkElement element = sender as FrameworkElement;
                var consultItem = element.Tag as LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.ConsultRecordItem;
                if (consultItem != null)
                {
                    CloseWindow();
                    detailsWindow = new ConsultDetails();
                    detailsWindow.Show();
                    Messenger.Default.Send(consultItem, "ConsultRecordItemSelect");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConsultRecord.xaml.cs Border_MouseLeftButtonDown() ", ex);
            }
        }
        #endregion

        /// <summary>
        /// 获取医生详情
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="doctorInfos"></param>
        /// <returns></returns>
        public int GetDoctorsDetail<T>(List<string> accounts, ref List<T> doctorInfos)
        {
            return APPMWebService.Instance.GetDoctorsDetails(accounts, ref doctorInfos);
        }

        #region 点击咨询按钮事件
        /// <summary>
        /// The record must carry a doctor account and a positive businessId, and the current user
        /// must have an openId. Otherwise the user is told to rescan and is sent back when the
        /// prompt button is clicked.
        /// </summary>
        private void Consult(ConsultRecordItem item)
        {
            if (string.IsNullOrEmpty(item?.account) || string.IsNullOrEmpty(UserInfoDmn.Instance.openId) || item.businessId <= 0)
            {
                PromptWindow2.Modalinstance.SetPromptText("缺少数据，请重新扫码!", true, "确定");
                PromptWindow2.Modalinstance.ButtonClickCallBack += () =>
                {
                    OnBackRequest();
                    return;
                };
                return;
            }

            DoctorInfo selectDoctor = null;
            // Looks up the record's doctor in the current doctor list by exact account match and
            // takes the first hit.
            var doctorList = DradaRio.Doctor.DoctorListDmn.Instance.GetCurrentDoctorList();
            if (doctorList != null)
            {
                foreach (var doctor in doctorList)
                {
                    if (doctor != null && !string.IsNullOrEmpty(doctor.account) && doctor.account == item.account)
                    {
                        selectDoctor = doctor;
                        break;
                    }
                }
            }

            DoctorInfo prefillDoctorInof = null;
            if (selectDoctor != null)
            {
                prefillDoctorInof = DradaRio.Doctor.DoctorDmn.Instance.CopyDoctorInfo(selectDoctor);
                // For a doctor whose status is InExchange, the copy keeps its data but gets an
                // empty fullName.
                if (prefillDoctorInof != null && selectDoctor.status == (int)EntryEnums.DoctorStatusEnum.InExchange)
                {
                    prefillDoctorInof.fullName = "";
                }
            }

            // "DoctorInfo" is always written, even as null, so a value left by an earlier run is
            // overwritten.
            SetFlowResource("DoctorInfo", prefillDoctorInof);

            //获取医生信息成功
            if (prefillDoctorInof != null && prefillDoctorInof.status != (int)EntryEnums.DoctorStatusEnum.InExchange)
            {
                SetFlowResource("IsStartConsultWithQuickRecipe", 0);

                SetResource(item);

                OnNextRequest();
                return;
            }

            //获取医生信息  医生不在线
            noDoctorPrompt = new ChronicDiseasesPromptWindow();
            // The consultation goes on with IsStartConsultWithQuickRecipe = 1 only when the prompt
            // returns true. Any other result leaves the user on this step, with "DoctorInfo"
            // already written.
            if (noDoctorPrompt.SetPromptText(item?.pharmName + "医生当前不在线，系统将为您匹配一位在线的医生为您服务，是否继续咨询", "取消", "继续"))
            {
                SetFlowResource("IsStartConsultWithQuickRecipe", 1);

                SetResource(item);

                OnNextRequest();
            }
        }

        /// <summary>
        /// 设置步骤流中的资源
        /// </summary>
        /// <param name="item"></param>
        private void SetResource(ConsultRecordItem item)
        {
            // Writes the record code to the shared consult record data, plus the flow values the
            // next step reads: the previous businessId, the user's openId and the re-diagnosis
            // department id.
            if (item != null)
            {
                ConsultRecordBusinessDmn.Instance.RecordData.code = item?.code;

                SetFlowResource("LastBusiId", item.businessId);  //上次视频的businessId
                SetFlowResource("OpenId", UserInfoDmn.Instance.openId);
                SetFlowResource("dept_selectId", (int)EntryEnums.WhichDepartmentEnum.REDIAGNOSIS);
            }
        }
        #endregion

        #region 点击咨询事件
        private void consultBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If sender is not a FrameworkElement, element is null and reading Tag throws. The
                // catch logs this and shows the same failure prompt as a missing record.
                FrameworkElement element = sender as FrameworkElement;
                var consultItem = element.Tag as LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.ConsultRecordItem;
                if (consultItem != null)
                {
                    Consult(consultItem);
                }
                else
                {
                    PromptWindow2.Modalinstance.SetPromptText("获取数据失败!", true, "确定");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConsultRecord.xaml.cs consultBtn_Click() ", ex);
                PromptWindow2.Modalinstance.SetPromptText("获取数据失败!", true, "确定");
            }
        }
        #endregion
    }
}
