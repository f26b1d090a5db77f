/*
 * Doctor list step where each doctor's buttons carry that doctor's DoctorInfo in Tag. Staff can
 * open the certificate or profile dialogs, or start a consultation. Starting one first needs the
 * consultation notice confirmed and, when phone validation is on, a phone number entered. The
 * chosen doctor is then handed to the consult page's view model before the flow advances. Dialogs
 * are kept in fields so ClearExtraWindow can close any that are still open.
 */
using SyreTia.DataDefine;

using Fendavel.API.ConsultSDK;

using SyreTia;
using DradaRio;
using DradaRio.Doctor;
using DradaRio.Drug;
using DradaRio.Prescription;
using DradaRio.Reader;
using DradaRio.Service;
using DradaRio.Store;
using DradaRio.User;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Common;
using LORVETRO.UI.View.Views.Home;

using GalaSoft.MvvmLight.Messaging;
using JalriNix.ViewModel;
using System;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;

namespace JalriNix
{
    /// <summary>
    /// RecipeCheckControl.xaml 的交互逻辑
    /// </summary>
    public partial class RecipeCheckControl : StepNodeBase, IClearExtra
    {
        /// <summary>
        /// 用药提醒
        /// </summary>
        private Home.UserNotes un = null;
        /// <summary>
        /// 启动忽略第三次（提交医生）时的提示
        /// </summary>
        private UserNotes3 un3 = null;
        /// <summary>
        /// 启动忽略第四次提交医生（陪问时的提示）时的弹窗
        /// </summary>
        private UserNotes4 un4 = null;
        /// <summary>
        /// 填写手机号码弹窗
        /// </summary>
        private InputWindow inputWindow = null;
        /// <summary>
        /// 价格，详细
        /// </summary>
        private DocDetailWindow ddw = null;
        /// <summary>
        /// 证件
        /// </summary>
        private CertificateWindow cw = null;
        public RecipeCheckControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A cancelled dialog returns before the doctor is read, so the flow only advances after
        /// both checks pass.
        /// </summary>
        private void btnConsult_Click(object sender, RoutedEventArgs e)
        {
            un4 = new UserNotes4();
            if (!un4.ShowDialog().Value)
            {
                return;
            }

            //执行用户是否验证窗体的弹出与用户信息输入是否繁盛的操作
            if (UserInfoDmn.kUserValidate == 1)//输入手机号验证
            {

                // Shown only when kUserValidate is 1; any other value skips phone entry.
                inputWindow = new InputWindow(InputWindowType.MobilePhone);
                bool umRst = inputWindow.ShowDialog().Value;
                if (!umRst)
                {
                    return;
                }
            }

            Button btn = sender as Button;
            DoctorInfo di = btn.Tag as DoctorInfo;
            DrugInfo dInfo = new DrugInfo();
            
            dInfo.CNName = di.cnName;
            dInfo.Name = di.fullName;
            dInfo.DrugType = di.supDpmtName;
            dInfo.DrugLevel = di.title;
            dInfo.Image = di.avatar;
            dInfo.Account = di.account;
            dInfo.HospitalID = di.hospitalId;
            dInfo.Abstract = di.profile;
            dInfo.Specialty = di.profession;
            dInfo.status = di.status;
            dInfo.Type = di.type;
            dInfo.Grade = di.grade;
            dInfo.dispatchAddr = di.dispatchAddr;
            //伴随问诊需求添加 医生实体内容
            ConsultPageVM consultPageViewModel =
                                          MainWindow.kConsultPage.DataContext as ConsultPageVM;
            // kConsultPage is reached through the type, so its view model is shared; the doctor
            // must be set on it before OnNextRequest moves the flow on.
            consultPageViewModel.DoctorInfo = di;
            OnNextRequest();
        }

        /// <summary>
        /// 查看专家职称证书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CertificateButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DoctorInfo di = btn.Tag as DoctorInfo;
            // A new dialog is created on each click, and cw keeps only the latest one for
            // ClearExtraWindow.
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
            DoctorInfo di = btn.Tag as DoctorInfo;
            // Modal, so the list cannot be used until the profile dialog closes.
            ddw = new DocDetailWindow(di, false, "");
            ddw.ShowDialog();
        }

        /// <summary>
        /// The null-conditional calls let this run whether or not each dialog was ever opened.
        /// </summary>
        public void ClearExtraWindow()
        {
            this.un?.Close();
            this.ddw?.Close();
            this.cw?.Close();
            this.un3?.Close();
            this.inputWindow?.Close();
            this.un4?.Close();
        }


        private void StepNodeBase_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }
}
