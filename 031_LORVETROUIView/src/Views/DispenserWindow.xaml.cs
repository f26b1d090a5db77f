/*
 * Asks for a person's name and sends it to the APPMWebService trade interface for the prescription
 * in busiId. Depending on titleKey, the name is saved either as the dispensing staff or as the
 * checker. It also keeps the three most recent names in Dispensers.xml in the current directory.
 * Callers set busiId, code and titleKey, then call the ShowDialog defined here, which sizes the
 * window to the active window, adds a click-to-close mask and notifies AnswerInputProxy. On load
 * the saved names are read into Dispensers, and a save that succeeds updates that list, rewrites
 * the file and closes the dialog with DialogResult true.
 */
using AnswerCtl;
using SyreTia.Log;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// DispenserWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DispenserWindow : Window
    {
        // ui 保存人员配药人员信息
        public Action<bool> SaveDispenserCallBack;

        // 处方号
        public Int64 busiId;

        // 执业药师登录工号  
        public string code;

        /// <summary>
        /// Heading text for each TitleType, filled in the constructor and looked up in
        /// Window_Loaded.
        /// </summary>
        private Dictionary<int, string> titles;

        /// <summary>
        /// Recent names offered for quick picking, newest first; the save methods cap it at three,
        /// and it is loaded from and written to Dispensers.xml.
        /// </summary>
        public ObservableCollection<string> Dispensers { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Shared input pad; tbx_PreviewMouseUp creates its own AnswerInput when the proxy gives
        /// null.
        /// </summary>
        AnswerInput ai = LORVETRO.UI.View.AnswerInputProxy.Instance.InputFrom;

        /// <summary>
        /// Selects both the heading and which save call Button_Click makes; defaults to dispensing
        /// staff.
        /// </summary>
        public int titleKey = (int)TitleType.配药人员;

        /// <summary>
        /// Maximum name length, enforced both when text comes back from the input pad and again in
        /// CheckInput.
        /// </summary>
        private int wordLimitCount = 8;

        public DispenserWindow()
        {
            InitializeComponent();
            // The window is its own DataContext so the XAML can bind to Dispensers.
            this.DataContext = this;
            titles = new Dictionary<int, string>();
            titles.Add((int)TitleType.配药人员, "处方配药人员");
            titles.Add((int)TitleType.审核人员, "处方复核人员");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is saved when the text is over the limit, and a titleKey that matches
            // neither mode is only logged.
            if (CheckInput())
            {
                if (titleKey == (int)TitleType.配药人员)
                {
                    SaveDispenser();
                }
                else if (titleKey == (int)TitleType.审核人员)
                {
                    SaveCheckerName();
                }
                else
                {
                    PelveNo.Instance.WriteLog("DispenserWindow  titleKey =" + titleKey);
                }
            }
        }

        private void SaveDispenser()
        {
            // 0 means success; any other value is a failure code from the overload below.
            int ret = SaveDispenser(busiId, tbx.Text, code);
            if (ret == 0)
            {
                // Keeps at most three names: with [A,B,C], saving D drops C and gives [D,A,B];
                // duplicates are not merged, so saving A gives [A,A,B].
                if (Dispensers.Count == 3)
                    Dispensers.RemoveAt(2);
                Dispensers.Insert(0, tbx.Text);
                // Written after the list changes so the next dialog shows the new name first.
                SaveDispenserToXml();
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("保存配药人员信息成功");
                // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
                this.DialogResult = true;
            }
            else
            {
                PelveNo.Instance.WriteLog($"保存配药人员失败 rtv{ret}");
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("保存配药人员信息失败", false, null, this);
            }
        }

        /// <summary>
        /// Returns the server's resultCode (0 is success), -2 when the response comes back null,
        /// and -1 when the call throws, after logging it.
        /// </summary>
        private int SaveDispenser(long theBusiId, string name, string theCode)
        {
            Trade.Interface.ITradeInterface iTradeInterface = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance() as Trade.Interface.ITradeInterface;
            SaveDispensingParam param = new SaveDispensingParam();
            param.dispensingName = name;
            param.busiId = theBusiId;

            string url = "saveDispensing";
            if (!string.IsNullOrEmpty(theCode)) // 非空是执业药师
            {
                url = "saveDrugStoreStaffInfo";
                param.code = theCode;
            }

            // Created up front and passed by ref; ExcTrade may replace it, which is why null is
            // checked afterwards.
            Result rsp = new Result();

            try
            {
                iTradeInterface.ExcTrade<SaveDispensingParam, Result>("APPMWebService", url, param, ref rsp);

                if (rsp == null)
                {
                    return -2;
                }
                else
                {
                    return rsp.resultCode;
                }
            }
            catch (Exception err)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("ConsultDetail SaveDispenser", err);
                return -1;
            }

        }

        /// <summary>
        /// Posts the name as checker with busiId and code; on success it updates the recent list
        /// exactly like SaveDispenser, otherwise it shows a failure prompt and leaves the dialog
        /// open.
        /// </summary>
        private void SaveCheckerName()
        {
            Trade.Interface.ITradeInterface iTradeInterface = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance() as Trade.Interface.ITradeInterface;
            SaveCheckerNameParam param = new SaveCheckerNameParam();
            param.checker = tbx.Text;
            param.busiId = busiId;
            param.code = code;

            Result rsp = new Result();

            try
            {
                iTradeInterface.ExcTrade<SaveCheckerNameParam, Result>("APPMWebService", "saveCheckerName", param, ref rsp);

                // The null-conditional makes a null response count as failure.
                if (rsp?.resultCode == 0)
                {
                    if (Dispensers.Count == 3)
                        Dispensers.RemoveAt(2);
                    Dispensers.Insert(0, tbx.Text);
                    SaveDispenserToXml();
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("保存审核人员信息成功");
                    this.DialogResult = true;
                }
                else
                {
                    PelveNo.Instance.WriteLog("ConsultDetail 保存审核人员 msg=" + rsp.msg + "rsp.resultCode="+ rsp.resultCode);
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("保存审核人员信息失败", false, null, this);
                }
            }
            catch (Exception err)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("ConsultDetail 保存审核人员", err);
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("保存审核人员信息失败", false, null, this);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.CloseAll();
            Close();
        }

        /// <summary>
        /// FileMode.Create truncates and rewrites the whole file each time; errors are only logged
        /// and do not change the save result already shown.
        /// </summary>
        private void SaveDispenserToXml()
        {
            // 创建一个XmlSerializer对象
            string path = Directory.GetCurrentDirectory() + "\\Dispensers.xml";

            try
            {
                using (var s = new FileStream(path, FileMode.Create))
                {
                    // Built for the collection's runtime type, the same type ReadDispenserFromXml
                    // deserializes and casts to.
                    XmlSerializer ser = new XmlSerializer(Dispensers.GetType());
                    ser.Serialize(s, Dispensers);
                }
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog(err.Message, err);
            }
        }


        /// <summary>
        /// Owner for the dialog: the first active application window, or MainWindow when none is
        /// active.
        /// </summary>
        private Window GetForegroundWindow()
        {
            foreach (Window item in Application.Current.Windows)
            {
                if (item.IsActive)
                {
                    return item;
                }
            }

            return Application.Current.MainWindow;
        }

        /// <summary>
        /// Appends saved names to Dispensers; a missing file leaves the list as it is, and a file
        /// that fails to read or parse is only logged.
        /// </summary>
        private void ReadDispenserFromXml()
        {
            string path = Directory.GetCurrentDirectory() + "\\Dispensers.xml";
            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                using (var s = new FileStream(path, FileMode.Open))
                {
                    XmlSerializer ser = new XmlSerializer(Dispensers.GetType());
                    var list = (ObservableCollection<string>)ser.Deserialize(s);
                    foreach (var item in list)
                    {
                        Dispensers.Add(item);
                    }
                }
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog(err.Message, err);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ReadDispenserFromXml();
            // Only keys from 1 to titles.Count are looked up; any other titleKey falls back to the
            // dispensing staff heading.
            if (titleKey > 0 && titleKey <= titles.Count)
            {
                this.title.Text = titles[titleKey];
            }
            else
            {
                this.title.Text = titles[(int)TitleType.配药人员];
            }
        }

        private void tbx_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks whose source is a Button are ignored so they do not open the input pad.
            if (e.OriginalSource is Button)
            {
                return;
            }

            if (ai == null)
            {
                ai = new AnswerInput();
            }
            ai.TopMost = true;

            if (titleKey == (int)TitleType.审核人员)
            {
                wordLimitCount = 8;
            }

            // The prompt shows the current limit and pre-fills the current text; the result is
            // trimmed of spaces only.
            ai.InitViewParas($"请输入配药人员姓名，不超过{wordLimitCount}个字", 0, tbx.Text);

            string result = ai.GetResultText().Trim(' ');

            // Over-limit input leaves tbx unchanged; for example, 9 characters against a limit of
            // 8 only shows a prompt.
            if (result.Length > wordLimitCount)
            {
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("超过字数限制", false, null, this);
                return;
            }
            tbx.Text = result;
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Picking one of the recent names copies it into the input box.
            TextBlock item = sender as TextBlock;
            tbx.Text = item.Text;
        }

        /// <summary>
        /// Declared with new, so the mask and resizing apply only when the call is made through a
        /// DispenserWindow reference, not through Window.
        /// </summary>
        public new bool? ShowDialog()
        {
            // The content keeps the window's designed size while the window itself grows to cover
            // the owner.
            var content = Content as FrameworkElement;
            content.Width = Width;
            content.Height = Height;
            this.Owner = GetForegroundWindow();
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            //添加遮罩层
            Border border = new Border();

            border.Background = System.Windows.Media.Brushes.Black;
            border.Opacity = 0.3;
            // Closing without setting DialogResult makes ShowDialog return false.
            border.MouseUp += (s, e) =>
            {
                Close();
            };
            // The content must be detached from the window before the grid can parent it; the
            // border is added first so the form is drawn above the mask.
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(content);
            Content = grid;
            // Paired with ShowDialogClose in Window_Unloaded.
            LORVETRO.UI.View.AnswerInputProxy.Instance.ShowDialogOpen();

            return base.ShowDialog();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            SaveDispenserCallBack = null;
            LORVETRO.UI.View.AnswerInputProxy.Instance.ShowDialogClose();
        }

        /// <summary>
        /// 检查输入是否符合要求
        /// </summary>
        /// <returns></returns>
        bool CheckInput()
        {
            // Null or empty text counts as length 0 and passes; only length over the limit fails,
            // so with a limit of 8, 8 characters pass and 9 fail.
            int count = 0;

            if (!string.IsNullOrEmpty(this.tbx?.Text))
            {
                count = this.tbx.Text.Length;

            }


            if (count > wordLimitCount)
            {
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("超过字数限制", false, null, this);
                return false;
            }

            return true;

        }

        /// <summary>
        /// 获取输入框的文本
        /// </summary>
        /// <returns></returns>
        public string GetInputText()
        {
            // Returns null if tbx has not been created.
            return this.tbx?.Text;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
