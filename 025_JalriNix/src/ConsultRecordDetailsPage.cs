/*
 * Shows one past consultation and lets the user start a new consultation from it. InitResource
 * clears the cached detail and fetches it on a worker thread through GetConsultDetail.
 * GetConsultDetail hands the result to LoadDetailInfo on the dispatcher thread. LoadDetailInfo
 * fills the labels, lays out drug rows on DrugPanel and builds BIList, which the arrow and P1
 * handlers page through by recipe_index. The recall button refreshes doctor status in
 * GetOnlineDoctor, reorders the shared ConsultDoctorVM.doctorList, and advances the step flow to
 * the original doctor or to one picked by GetRecallDoc. Page_Unloaded stops the clock and clears
 * what LoadDetailInfo appended, so the next load starts empty.
 */
using SyreTia.Utility;
using DradaRio;
using DradaRio.Drug;
using DradaRio.Service;
using DradaRio.User;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Mode;
using JalriNix.Home;
using JalriNix.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Cache;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace JalriNix
{
    public partial class ConsultRecordDetailsPage : StepNodeBase
    {
        #region 构建和初始化
        /// <summary>
        /// 暂时设置为public，如果需要封闭成员，后续可以进一步修改
        /// </summary>
        public DispatcherTimer dTimer = new DispatcherTimer();

        public ConsultRecordDetailsPage()
            : base()
        {
            InitializeComponent();

            TopText.Text = "历史详情";
            // Interval starts at zero on a new timer, so adding one second makes the clock tick
            // once per second.
            this.dTimer.Interval += new TimeSpan(0, 0, 1);
            dTimer.Tick += new EventHandler(dTimer_Tick);
            TipsLabel.Content = AppDmn.Instance.GetPicUrl(LogoPicKey.EvaluatePageTips);

            // Binding expressions in the page's markup resolve against the page instance itself.
            DataContext = this;
        }

        void dTimer_Tick(object sender, EventArgs e)
        {
            System.DateTime now = System.DateTime.Now;
            // Builds the clock text with zero-padded month, day and time fields, so 9:05:03 shows
            // as 09:05:03; the weekday text comes from WeekEnum.DayOfWeekConvert given DayOfWeek
            // as an int, where Sunday is 0.
            string theDate = string.Format(
                "{0}年{1}月{2}日 {3} {4}:{5}:{6}",
                 now.Year.ToString(),
                 now.Month.ToString().PadLeft(2, '0'),
                 now.Day.ToString().PadLeft(2, '0'),
                 WeekEnum.DayOfWeekConvert((int)now.DayOfWeek),
                 now.Hour.ToString().PadLeft(2, '0'),
                 now.Minute.ToString().PadLeft(2, '0'),
                 now.Second.ToString().PadLeft(2, '0'));

            this.LP_DateTime.Text = theDate;
        }
        #endregion

        RecallWindow recallWindow;
        /// <summary>
        /// Written on a worker thread by QueryConsultRecordDetail and read by the UI handlers;
        /// stays null until a load succeeds, which ButtonRecall_Click checks before using it.
        /// </summary>
        private ConsultRecordDetail detail = null;
        #region 参数接口

        private ConsultDetailParameter param;
        public ConsultDetailParameter DetailParameter
        {
            get { return param; }
            set { param = value; }
        }
        #endregion

        #region 加载和初始化资源
        /// <summary>
        /// 重写该方法，初始化请求的资源
        /// </summary>
        public override void InitResource()
        {
            base.InitResource();
            // The local copy makes the background task use the parameter as it was at this call,
            // even if DetailParameter is reassigned before the task runs.
            ConsultDetailParameter tempParam = param;
            // Resetting here makes the recall button report failure until the new detail has
            // arrived.
            detail = null;
            // The web query runs on the thread pool so the page stays responsive while it waits.
            Task.Factory.StartNew(() => GetConsultDetail(tempParam.BusiID, tempParam.Code));
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            if (IsRedrectEventValid)
                OnBackRequest();
            else
                MainWindow.MainFrame.Content = MainWindow.kHomePage;
        }
        /// <summary>
        /// Zero-based position of the picture shown in P1, kept inside the picture count by the
        /// arrow handlers and reset to 0 by PageDataReInit.
        /// </summary>
        private int recipe_index = 0;

        private void LeftImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (recipe_index == 0)
                return;
            recipe_index--;
            // The label is one-based: moving from index 2 to 1 with 3 pictures shows 2/3.
            this.PageLabel.Content = string.Format("{0}/{1}", recipe_index + 1, detail.authPics.Count);
            try
            {

                // ElementAt throws when the index lies outside BIList, and the catch only logs it;
                // a null entry, from a picture with no usable path, leaves P1 empty.
                P1.Source = (ImageSource)BIList.ElementAt(recipe_index);
            }
            catch (Exception ex)
            {
                App.OSSLog.Info(ex.ToString());
            }
        }


        private void RightImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (detail.authPics != null)
            {
                // With 3 pictures and recipe_index at 2, 3 < 3 fails, so the index stays on the
                // last picture.
                if (recipe_index + 1 < detail.authPics.Count)
                {
                    recipe_index++;
                    this.PageLabel.Content = string.Format("{0}/{1}", recipe_index + 1, detail.authPics.Count);
                    try
                    {
                        P1.Source = (ImageSource)BIList.ElementAt(recipe_index);
                    }
                    catch (Exception ex)
                    {
                        App.OSSLog.Info(ex.ToString());
                    }
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {



            // The advice heading depends on MainWindow.kPicStyle: the value 2 selects the
            // dietitian wording and any other value the doctor wording.
            if (JalriNix.MainWindow.kPicStyle == 2)
                this.docAdvice.Content = "营养师建议";
            else
                this.docAdvice.Content = "医生建议";

            this.DrugStoreTitle.Text = SyreTia.Utility.AppConfigSetting.GetValue("storeName");
            // Calling the tick handler once fills the clock immediately instead of leaving it
            // blank until the first tick a second later.
            dTimer_Tick(this, new EventArgs());
            this.dTimer.Start();
        }
        /// <summary>
        /// 加载详情
        /// </summary>
        private void GetConsultDetail(long busiId, string Code)
        {

            // detail is passed by ref so the service writes the result straight into the field;
            // any nonzero return is treated as failure.
            int ret = APPMWebService.GetInstance().QueryConsultRecordDetail(busiId, ref detail, Code);
            if (ret != 0)
            {
                App.OSSLog.Info(string.Format("获取咨询历史详细记录失败, errorCode:{0}", ret));
                // Controls may only be touched on the dispatcher thread, so both the failure
                // prompt and the page fill are queued there with BeginInvoke.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    JalriNix.MainWindow.kPromptBox.SetPromptText("获取咨询历史详细记录失败");
                }), DispatcherPriority.Normal);
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                LoadDetailInfo();
            }), DispatcherPriority.Normal);
        }
        /// <summary>
        /// One entry per authPics item, in the same order and including nulls, so recipe_index
        /// addresses both lists alike.
        /// </summary>
        List<BitmapImage> BIList = new List<BitmapImage>();
        private void LoadDetailInfo()
        {
            if (this.detail == null)
                return;
            ConsultTimeText.Text = string.Format("咨询详情 {0}", this.param.StartTime);
            PName.Content = detail.pharmName;
            Score.Content = detail.grade.ToString();
            Describe.Content = String.Format("{0} {1}", detail.dpmtName, detail.title);
            try
            {
                // A missing avatar leaves the default image; a malformed avatar string makes the
                // Uri constructor throw, and that exception is ignored.
                if (!String.IsNullOrEmpty(detail.avatar))
                    HeadImage.Source = new BitmapImage(new System.Uri(detail.avatar));
            }
            catch (Exception)
            {

            }

            // The flag text is drawn green, above the symptom text with a LineBreak between;
            // Inlines are appended, not replaced, which is why PageDataReInit clears them.
            Run run1 = new Run();
            run1.Foreground = new SolidColorBrush(Color.FromRgb(43, 142, 24));
            run1.Text = String.Format("{0}", detail.syptmFlag);
            Run run2 = new Run();
            run2.Text = detail.symptom;


            ConsultName.Content = string.Format("咨询人： {0}", detail.consultName);
            DiagnoseTB.Inlines.Add(run1);
            DiagnoseTB.Inlines.Add(new LineBreak());
            DiagnoseTB.Inlines.Add(run2);

            SuggestTB.Text = detail.pharmAdvice;



            if (detail.drugs != null)
            {
                int i = 0;
                foreach (var d in this.detail.drugs)
                {
                    // Each drug takes a 23-unit row starting 10 units from the canvas top, so the
                    // third drug (i = 2) sits at 56; its name is placed at x 10 and its quantity
                    // at x 400 on the same row.
                    int top = 10 + 23 * i;
                    TextBlock DrugName = new TextBlock();
                    DrugName.FontSize = 14;
                    DrugName.FontFamily = new FontFamily("Noto Sans S Chinese");
                    Canvas.SetLeft(DrugName, 10);
                    Canvas.SetTop(DrugName, top);



                    TextBlock DrugCount = new TextBlock();
                    DrugCount.FontSize = 12;
                    DrugCount.Foreground = new SolidColorBrush(Color.FromArgb(255, 46, 174, 223));
                    DrugCount.FontFamily = new FontFamily("Noto Sans S Chinese");
                    Canvas.SetLeft(DrugCount, 400);
                    Canvas.SetTop(DrugCount, top);

                    // otc values 0 and 2 both add the 处方药 suffix but in different colours; any
                    // other value shows the bare name in a third colour.
                    if (d.otc == 0)
                    {

                        DrugName.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 87, 85));
                        DrugName.Text = string.Format("{0}(处方药)", d.drugName);
                    }
                    else if (d.otc == 2)
                    {
                        DrugName.Foreground = new SolidColorBrush(Colors.YellowGreen);
                        DrugName.Text = string.Format("{0}(处方药)", d.drugName);
                    }
                    else
                    {
                        DrugName.Foreground = new SolidColorBrush(Color.FromArgb(255, 85, 87, 85));
                        DrugName.Text = d.drugName;
                    }
                    // The quantity shows as x followed by drugNum, for example x3 when drugNum is
                    // 3.
                    DrugCount.Text = string.Format("x{0}", d.drugNum);
                    DrugPanel.Children.Add(DrugName);
                    DrugPanel.Children.Add(DrugCount);
                    i++;


                }

            }

            if (detail.authPics != null)
            {

                if (detail.authPics.Count > 0)
                {
                    // Matches strings that start with http, then any characters up to ://, a host
                    // and a slash; anything else is treated as a path relative to the configured
                    // file server.
                    string pattern = @"^http(.*?)://(.+?)/(.*)$";
                    foreach (var v in detail.authPics)
                    {
                        string picPath = "";
                        if (v != null)
                        {
                            // An auditStatus of exactly "0" uses picPath; any other value,
                            // including null, uses modifyPicPath instead.
                            if (v.auditStatus != null && v.auditStatus.Equals("0"))
                            {
                                if (v.picPath != null)
                                {
                                    Match m = Regex.Match(v.picPath, pattern);
                                    if (m.Success)
                                    {
                                        picPath = v.picPath;
                                    }
                                    else
                                    {
                                        picPath = string.Format("http://{0}:{1}/{2}", AppConfigSetting.GetValue("FileServerIP"), AppConfigSetting.GetValue("FileServerHttpPort"), v.picPath);
                                    }

                                }

                            }
                            else
                            {
                                if (v.modifyPicPath != null)
                                {
                                    Match m = Regex.Match(v.modifyPicPath, pattern);
                                    if (m.Success)
                                    {
                                        picPath = v.modifyPicPath;
                                    }
                                    else
                                    {
                                        picPath = string.Format("http://{0}:{1}/{2}", AppConfigSetting.GetValue("FileServerIP"), AppConfigSetting.GetValue("FileServerHttpPort"), v.modifyPicPath);
                                    }
                                }
                            }
                        }
                        // An empty path, from a null entry or a missing path, adds null instead of
                        // skipping, which keeps BIList aligned with authPics; the cache policy
                        // lets an already fetched picture be reused.
                        var bi = string.IsNullOrEmpty(picPath) ? null : new BitmapImage(new System.Uri(picPath), new RequestCachePolicy(System.Net.Cache.RequestCacheLevel.CacheIfAvailable));
                        BIList.Add(bi);
                    }

                    this.RecipePanel.Visibility = Visibility.Visible;
                    this.RecipeCountLabel.Content = string.Format("{0}张", detail.authPics.Count);
                    // The counter starts at recipe_index + 1, which reads 1/N once PageDataReInit
                    // has reset the index.
                    this.PageLabel.Content = string.Format("{0}/{1}", recipe_index + 1, detail.authPics.Count);
                    try
                    {

                        P1.Source = (ImageSource)BIList.ElementAt(0);
                    }
                    catch (Exception ex)
                    {
                        App.OSSLog.Info(ex.ToString());
                    }
                }
                else
                {
                    // An empty list and a null list both show zero pictures and leave
                    // RecipePanel's visibility as it was.
                    this.RecipeCountLabel.Content = "0张";
                    this.PageLabel.Content = "0/0";
                }

            }
            else
            {
                this.RecipeCountLabel.Content = "0张";
                this.PageLabel.Content = "0/0";
            }
        }

        void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.recallWindow != null)
                this.recallWindow.Close();
            dTimer.Stop();
            // Clearing here lets the next InitResource and LoadDetailInfo start from an empty drug
            // canvas, symptom text and picture list.
            PageDataReInit();
        }
        /// <summary>
        /// 查看电子处方大图
        /// </summary>
        private void P1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var pw = new PicWindow();
            pw.SetPic((ImageSource)BIList.ElementAt(recipe_index));

            // An auditStatus of "2" adds the audit reason to the enlarged view; other values show
            // only the picture.
            if ("2".Equals(detail.authPics[recipe_index].auditStatus))
                pw.SetWhy(detail.authPics[recipe_index].auditReason);
            pw.Show();

        }


        /// <summary>
        /// 获取可以推送的医生
        /// </summary>
        private bool GetRecallDoc(string Account, ref DradaRio.DoctorInfo doc)
        {
            if (ConsultDoctorVM.doctorList == null || ConsultDoctorVM.doctorList.Count == 0)
            {
                return false;
            }

            // -1 means Account was not found in the list, which skips the same-department tiers.
            long supDptId = -1;
            foreach (var item in JalriNix.ViewModel.ConsultDoctorVM.doctorList)
            {
                if (item.account == Account)
                {
                    supDptId = item.supDpmtId;
                    break;
                }
            }

            List<DradaRio.DoctorInfo> currentDM = new List<DradaRio.DoctorInfo>();
            foreach (var item in ConsultDoctorVM.doctorList)
            {

                // Status 2 is what GetOnlineDoctor gives doctors missing from the online response,
                // so those are never picked.
                if (item.status != 2)
                    currentDM.Add(item);
            }
            if (supDptId != -1)
            {
                #region 先查找一样的
                foreach (var item in currentDM)
                {
                    if (item.status == 0)
                    {
                        if (item.supDpmtId == supDptId)
                        {
                            doc = item;
                            return true;
                        }
                    }
                }
                foreach (var item in currentDM)
                {
                    if (item.status == 1)
                    {
                        if (item.supDpmtId == supDptId)
                        {
                            doc = item;
                            return true;
                        }
                    }
                }
                #endregion
            }
            #region 再查找一级部门
            foreach (var item in currentDM)
            {
                if (item.status == 0)
                {
                    if (item.supDpmtId.ToString().StartsWith("1"))
                    {
                        doc = item;
                        return true;
                    }
                }
            }
            foreach (var item in currentDM)
            {
                if (item.status == 1)
                {
                    if (item.supDpmtId.ToString().StartsWith("1"))
                    {
                        doc = item;
                        return true;
                    }
                }
            }
            #endregion
            #region 如果是在线取第一个
            foreach (var item in currentDM)
            {
                if (item.status == 0)
                {
                    doc = item;
                    return true;

                }
            }
            foreach (var item in currentDM)
            {
                if (item.status == 1)
                {
                    doc = item;
                    return true;

                }
            }
            #endregion

            return false;
        }

        /// <summary>
        /// Copies the doctor's display fields into a DrugInfo and falls back to the bundled avatar
        /// image; it also stores the current busiId, cast to int, in ConsultPage.LastConsultBusiId.
        /// </summary>
        private DradaRio.Drug.DrugInfo DoctorInfoToDrugInfo(DradaRio.DoctorInfo docInfo)
        {
            DradaRio.Drug.DrugInfo di = new DradaRio.Drug.DrugInfo();

            di.Name = docInfo.fullName;
            di.DrugType = docInfo.supDpmtName;
            di.DrugLevel = docInfo.title;
            di.Image = docInfo.avatar;
            di.Account = docInfo.account;
            di.HospitalID = docInfo.hospitalId;
            di.RegPic = docInfo.regPic;
            di.Abstract = docInfo.profile;
            di.Specialty = docInfo.profession;
            di.status = docInfo.status;
            JalriNix.Home.ConsultPage.LastConsultBusiId = (int)detail.busiId;
            di.Type = docInfo.type;
            di.CNName = docInfo.cnName;
            if (string.IsNullOrEmpty(di.Image))
                di.Image = "/Home/Image/avatar.png";
            return di;
        }

        /// <summary>
        /// Linear search by account that returns null when no doctor matches.
        /// </summary>
        private DradaRio.DoctorInfo GetDoctorDetail(string account)
        {
            foreach (var v in JalriNix.ViewModel.ConsultDoctorVM.doctorList)
            {

                if (v.account == account)
                {
                    return v;
                }
            }

            return null;
        }

        /// <summary>
        /// Refreshes doctor status from the service, then either returns to the original doctor or
        /// offers a substitute. A nonzero result or an empty status list only shows a prompt and
        /// leaves doctorList unchanged.
        /// </summary>
        private void GetOnlineDoctor()
        {
            List<LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.DoctorStatus> lstStatus = null;
            int ret = DradaRio.Service.APPMWebService.Instance.GetOnlineDoctorInfo(new getAllDoctorStatusReq()
            {
                type = 1
            }, ref lstStatus);

            if (ret != 0)
            {
                App.OSSLog.Error(string.Format("获取医生列表失败,{0}", ret));
                MainWindow.kPromptBox.SetPromptText("获取医生列表失败");
                return;
            }

            if (lstStatus == null || lstStatus.Count == 0)
            {
                MainWindow.kPromptBox.SetPromptText("医生不在线");
                return;
            }
            int index = 0;
            // Every doctor is first marked 2, so those missing from the response stay 2 and
            // GetRecallDoc excludes them.
            foreach (var v in ConsultDoctorVM.doctorList)
            {
                v.status = 2;
            }
            LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.DoctorStatus cons = null;
            foreach (var item in lstStatus)
            {

                // cons ends up as the last response entry for the original doctor's account,
                // whatever its status value.
                if (item.account == detail.pharmAcct)
                    cons = item;
                foreach (var v in ConsultDoctorVM.doctorList)
                {
                    // Matched doctors move to the front in the response's order, which
                    // GetRecallDoc's first-match scans then follow; the break leaves the inner
                    // foreach right after Remove and Insert, before the changed list would be
                    // enumerated again and throw.
                    if (item.account == v.account)
                    {
                        v.status = item.status;
                        v.queueCount = item.queue;
                        ConsultDoctorVM.doctorList.Remove(v);
                        ConsultDoctorVM.doctorList.Insert(index, v);
                        index++;
                        break;
                    }
                }

            }
            // The original doctor appearing in the response takes precedence over any substitute
            // and skips the recall dialog.
            if (cons != null)
            {

                var doc = GetDoctorDetail(cons.account);

                SetFlowResource("DoctorInfo", doc);
                OnNextRequest();
                return;
            }

            #region 推送医生
            DradaRio.DoctorInfo doc1 = null;
            if (GetRecallDoc(detail.pharmAcct, ref doc1))
            {
                if (string.IsNullOrEmpty(doc1.avatar))
                    doc1.avatar = "/Home/Image/avatar.png";
                // old_doc is built from the consultation detail, with only name, avatar and title,
                // and is passed to RecallWindow together with the proposed doctor.
                DradaRio.DoctorInfo old_doc = new DradaRio.DoctorInfo();
                old_doc.fullName = detail.pharmName;
                if (string.IsNullOrEmpty(detail.avatar))
                    old_doc.avatar = "/Home/Image/avatar.png";
                else
                    old_doc.avatar = detail.avatar;
                old_doc.title = detail.title;
                this.recallWindow = new RecallWindow(doc1, old_doc);

                var ret1 = this.recallWindow.ShowDialog();
                // Only an explicit true from the dialog moves the flow on; false or null leaves
                // the page as it is.
                if (ret1 == true)
                {
                    SetFlowResource("DoctorInfo", doc1);
                    OnNextRequest();
                }
            }
            else
                MainWindow.kPromptBox.SetPromptText("医生不在线");
            #endregion
        }
        /// <summary>
        /// 重新咨询
        /// </summary>
        private void ButtonRecall_Click(object sender, RoutedEventArgs e)
        {
            if (this.detail == null)
            {
                JalriNix.MainWindow.kPromptBox.SetPromptText("获取医生信息失败");
                return;
            }
            // The user must accept the notes dialog, and also the identity check when
            // UserInfoDmn.kUserValidate is 1, before any doctor lookup runs.
            UserNotes notes = new UserNotes();
            var b2 = notes.ShowDialog();
            if (!b2.Value)
                return;
            if (UserInfoDmn.kUserValidate == 1)
            {
                InputWindow iw = new InputWindow(InputWindowType.IdentityValidate);
                var b1 = iw.ShowDialog();
                if (!b1.Value)
                {
                    return;
                }
            }
            // The busiId is recorded before the lookup, so it is set even when no doctor is found.
            JalriNix.Home.ConsultPage.LastConsultBusiId = (int)detail.busiId;
            GetOnlineDoctor();
        }

        /// <summary>
        /// 清空页面资源，准备下次重载资源
        /// </summary>
        private void PageDataReInit()
        {
            // The null checks let this run even when the named controls were never created.
            if (this.DrugPanel != null && this.DrugPanel.Children != null)
                this.DrugPanel.Children.Clear();

            if (this.DiagnoseTB != null && this.DiagnoseTB.Inlines != null)
                this.DiagnoseTB.Inlines.Clear();

            BIList.Clear();
            recipe_index = 0;
        }
        #endregion
    }
}
