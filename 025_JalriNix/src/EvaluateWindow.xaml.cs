/*
 * Collects a star grade and a comment for the current consultation task and submits them through
 * the trade service. Window_Loaded copies the doctor fields that the caller sets beforehand. It
 * also binds the RatingBar two-way to GradeValue and loads the head image. Every change of grade
 * re-filters the preset comment buttons by their Tag. The patient either picks a preset in
 * evaluatePanel or switches to free text in evaluateInput, and ButtonOk_Click takes the reason
 * from whichever is visible. Opening through this class's Show or ShowDialog adds a dimming
 * overlay and sets isModal, which CloseWindow reads to choose between DialogResult and Close.
 */
using AnswerCtl;
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.Business;
using DradaRio.Prescription;
using LORVETRO.Trade;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace JalriNix
{
    /// <summary>
    /// Interaction logic for EvaluateWindow.xaml
    /// </summary>
    public partial class EvaluateWindow : Window
    {
        /// <summary>
        /// Read only in Window_Loaded and SetHeadImage, so they must be set before the window
        /// loads; later changes are not pushed to the controls.
        /// </summary>
        public string headImageUrl, doctorName, dpmtName, theTitle, duration;
        public ImageSource headImage;

        /// <summary>
        /// Parses the shared task id on every read. When the id is null or not a valid long,
        /// TryParse overwrites the -1 with 0, so 0 is what comes back.
        /// </summary>
        static public long kTaskId
        {
            get {
                long taskId = -1;
                long.TryParse(PrescriptionData.Instance.TaskId, out taskId);
                return taskId;
            }
        }

        /// <summary>
        /// The setter refreshes which presets are visible, using the grade formatted with no
        /// decimals; for example, 3.7 becomes "4" and 2.2 becomes "2".
        /// </summary>
        public double GradeValue { 
            get { return gradeValue; } 
            set {   gradeValue = value; 
                    ShowEvaluateNode(string.Format("{0:0}", gradeValue));
                } 
        }

        /// <summary>
        /// Raised by CloseWindow after every close; the argument is true only when the comment was
        /// saved with result code 0.
        /// </summary>
        public Action<bool> OnEvaluation;
        /// <summary>
        /// Holds the content of the last clicked preset. It is cleared on load and whenever the
        /// rating bar is pressed, so a preset picked under an earlier grade is not submitted after
        /// the visible set changes.
        /// </summary>
        private string selectedEvaluateText = null;
        /// <summary>
        /// Read by CloseWindow: setting DialogResult on a window that was not opened by ShowDialog
        /// throws, so it is assigned only when this is true.
        /// </summary>
        private bool isModal = false;

        /// <summary>
        /// Maximum number of non-space characters allowed in the free-text comment.
        /// </summary>
        private int limitCharSize = 100;

        /// <summary>
        /// Starts at 5, so the presets tagged "5" are shown before the patient touches the stars.
        /// </summary>
        private double gradeValue = 5.0;

        /// <summary>
        /// On-screen input taken from the proxy; evaluateInput_PreviewMouseDown creates one if this
        /// is null.
        /// </summary>
        private AnswerCtl.AnswerInput input = AnswerInputProxy.Instance.InputFrom;

        public EvaluateWindow()
        {
            InitializeComponent();
        }
        
        public EvaluateWindow(string headImage, string doctorName, string dpmtName, string title, string duration)
        {
            InitializeComponent();
            this.headImageUrl = headImage;
            this.doctorName = doctorName;
            this.dpmtName = dpmtName;
            this.theTitle = title;
            this.duration = duration;
        }

        /// <summary>
        /// The window takes the owner's size, or is maximized with it, and its XAML content is
        /// placed over a 30% opaque black Border so the owner looks dimmed. RemoveLogicalChild
        /// detaches the content first, because an element can have only one logical parent and
        /// adding it to the new Grid would otherwise fail.
        /// </summary>
        public Nullable<bool> ShowDialog()
        {
            var content = Content as FrameworkElement;
            content.Width = Width;
            content.Height = Height;

            // Falls back to the application's main window so that there is always an owner whose
            // state and size can be copied.
            this.Owner = this.Owner ?? App.Current.MainWindow;

            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }

            var rect = new Border()
            {
                Width = this.Owner.ActualWidth,
                Height = this.Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3,
            };

            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(rect);
            grid.Children.Add(content);
            Content = grid;

            isModal = true;

            return base.ShowDialog();
        }

        /// <summary>
        /// Hides Window.Show and builds the same overlay as ShowDialog; isModal false makes
        /// CloseWindow call Close instead of setting DialogResult.
        /// </summary>
        public new void Show()
        {
            var content = Content as FrameworkElement;
            content.Width = Width;
            content.Height = Height;

            this.Owner = this.Owner ?? App.Current.MainWindow;

            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }

            var rect = new Border()
            {
                Width = this.Owner.ActualWidth,
                Height = this.Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3,
            };

            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(rect);
            grid.Children.Add(content);
            Content = grid;

            isModal = false;
            base.Show();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(false);
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // When the panel is visible its preset choice wins, even if the text box was filled
            // earlier.
            string reason = null;
            if (evaluateInput.Visibility == Visibility.Visible)
            {
                reason = evaluateInput.Text;
            }

            if (evaluatePanel.Visibility == Visibility.Visible)
            {
                reason = selectedEvaluateText;
            }

            // An empty reason shows a prompt and leaves the window open without submitting.
            if (string.IsNullOrEmpty(reason))
            {
                if (evaluateInput.Visibility == Visibility.Visible)
                {
                    PromptWindow4.Modalinstance3.SetPromptText("请输入评价", true, "确定", this);
                }
                else
                {
                    PromptWindow4.Modalinstance3.SetPromptText("请选择评价", true, "确定", this);
                }
                return;
            }

            // Any code other than 0 shows the failure prompt, including -1 and -2 from
            // SubmitComment; the window stays open so the patient can retry.
            if (SubmitComment(GradeValue.ToString(), reason) == 0)
            {
                CloseWindow(true);
            }
            else
            {
                PromptWindow4.Modalinstance3.SetPromptText("保存评价失败", true, "确定", this);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts in preset mode with no preset chosen.
            backBtn.Visibility = Visibility.Collapsed;
            selectedEvaluateText = null;

            DoctorName.Text = doctorName;
            DpmtName.Text = dpmtName;
            Title.Text = theTitle;
            Duration.Text = duration;
            // Filters the presets for the initial grade here, because the binding below only
            // pushes GradeValue to the bar and does not call the setter.
            ShowEvaluateNode(string.Format("{0:0}", GradeValue));

            try
            {
                // TwoWay with PropertyChanged sends each star change to the GradeValue setter,
                // which re-filters the presets.
                grade.SetBinding(RatingBar.ValueProperty, 
                    new Binding()
                    {
                        Source = this,
                        Path = new PropertyPath("GradeValue"),
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                        Mode = BindingMode.TwoWay,
                    });
                SetHeadImage();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("EvaluateWindow load", ex);
            }
        }

        /// <summary>
        /// Prefers an ImageSource that is already loaded and otherwise loads from the URL; with
        /// neither, the image stays empty.
        /// </summary>
        public void SetHeadImage()
        {
            if (headImage != null)
            {
                HeadImage.Source = headImage;
            }
            else if (!string.IsNullOrEmpty(headImageUrl))
            {
                SetHeadImage(headImageUrl, HeadImage);
            }
        }

        /// <summary>
        /// Loads from ImageCache on a worker thread and assigns the result on the UI thread,
        /// because Image.Source may only be set on the dispatcher thread.
        /// </summary>
        public void SetHeadImage(string imageUrl, Image image)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                var imageSource = ImageCache.Instance.GetOrDownloadImage(imageUrl, true);
                DispatcherHelper.CheckBeginInvokeOnUI(
                        () =>
                        {
                            image.Source = imageSource;
                        });
            });
        }

        /// <summary>
        /// Pressing the stars clears the preset choice and unchecks every RadioButton that is a
        /// direct child of evaluatePanel, because the visible set is about to change.
        /// </summary>
        private void grade_MouseDown(object sender, MouseButtonEventArgs e)
        {
            selectedEvaluateText = null;

            List<FrameworkElement> children = ElementHelper.GetFirstFloorChildObjects<FrameworkElement>(evaluatePanel);
            if (children != null && children.Count > 0)
            {
                //循环执行操作
                foreach (FrameworkElement element in children)
                {
                    RadioButton textBox = element as RadioButton;
                    if (textBox != null)
                    {
                        textBox.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows only direct children whose Tag, split on '|', contains the grade text; for
        /// example, Tag "4|5" is shown for "4" and "5" and hidden for "3". Children with an empty
        /// Tag always end up collapsed, and exceptions are logged.
        /// </summary>
        private void ShowEvaluateNode(string gradeValue)
        {
            try
            {
                List<FrameworkElement> children = ElementHelper.GetFirstFloorChildObjects<FrameworkElement>(evaluatePanel);
                if (children != null && children.Count > 0)
                {
                    //循环执行操作
                    foreach (FrameworkElement element in children)
                    {
                        element.Visibility = Visibility.Collapsed;
                        string tag = element?.Tag?.ToString();

                        if (!string.IsNullOrEmpty(tag))
                        {
                            var tags = tag.Split('|');
                            if (tags != null && tags.Length > 0)
                            {
                                foreach (var t in tags)
                                {
                                    if (t.Equals(gradeValue))
                                    {
                                        element.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("EvaluateWindow ShowEvaluateNode", ex);
            }
        }

        /// <summary>
        /// Switches to free-text mode; backBtn_Click switches back to the presets.
        /// </summary>
        private void inputEvaluateBtn_Click(object sender, RoutedEventArgs e)
        {
            backBtn.Visibility = Visibility.Visible;
            evaluatePanel.Visibility = Visibility.Collapsed;
            evaluateInput.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Stores the clicked control's content as the reason; the checked state itself is left to
        /// WPF.
        /// </summary>
        private void evaluateBtn_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as ContentControl;
            if (btn != null)
            {
                selectedEvaluateText = btn.Content.ToString();
            }
        }

        /// <summary>
        /// Returns the back end's resultCode, where 0 means saved. It returns -2 when no response
        /// comes back and -1 when the call throws.
        /// </summary>
        private int SubmitComment(string grade, string reason)
        {
            int ret = -1;
            try
            {
                var tradeInstance = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

                var requestParam = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.SubmitEvaluation();
                requestParam.tokenId = RequestCachData.Instance.tokenId;
                requestParam.busiId = PrescriptionData.Instance.TaskId;
                requestParam.code = ConsultBusinessDmn.Instance.code;
                requestParam.grade = grade;
                requestParam.reason = reason;

                LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<object> rsp
                    = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<object>();

                // The endpoint depends on whether ConsultBusinessDmn has a code: with one,
                // submitComment is used; without, pcUploadCousultEvaluation.
                string domain = "pcUploadCousultEvaluation";
                if (!string.IsNullOrEmpty(requestParam.code))
                {
                    domain = "submitComment";
                }

                tradeInstance.ExcTrade("APPMWebService", domain, requestParam, ref rsp);

                if (rsp != null)
                {
                    ret = rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("EvaluateWindow SubmitComment rsp==null");
                    ret = -2;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("EvaluateWindow SubmitComment exception=", ex);
                ret = -1;
            }

            return ret;
        }

        private void evaluateInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only non-space characters count toward the limit, but the cut keeps the first
            // limitCharSize characters, spaces included. For example, 101 letters plus 10 spaces
            // are cut to the first 100 characters. Setting Text raises TextChanged again, and that
            // second pass stays within the limit.
            if (evaluateInput.Text.Replace(" ", "").Length > limitCharSize)
            {
                evaluateInput.Text = evaluateInput.Text.Substring(0, limitCharSize);
                PromptWindow4.Modalinstance3.SetPromptText("输入字数不能超过" + limitCharSize, true, "确定", this);
            }
        }

        // Unload event
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        // This will close all the dialogs
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            PromptWindow4.CloseAll();
        }

        private void backBtn_Click(object sender, RoutedEventArgs e)
        {
            backBtn.Visibility = Visibility.Collapsed;
            evaluatePanel.Visibility = Visibility.Visible;
            evaluateInput.Visibility = Visibility.Collapsed;
        }

        private void evaluateInput_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every press opens the on-screen input seeded with the current text. Its result
            // replaces the box text, which then goes through the length check in
            // evaluateInput_TextChanged.
            if (input == null) input = new AnswerCtl.AnswerInput();
            input.TopMost = true;
            input.InitViewParas("输入药品名查询", 0, evaluateInput.Text);
            evaluateInput.Text = input.GetResultText();
        }

        /// <summary>
        /// In modal mode, setting DialogResult closes the dialog and makes ShowDialog return that
        /// value. In either mode, OnEvaluation gets the same value after the window closes.
        /// </summary>
        private void CloseWindow(bool dialogResult = false)
        {
            if (isModal) DialogResult = dialogResult;
            else this.Close();

            OnEvaluation?.Invoke(dialogResult);
        }
    }
}
