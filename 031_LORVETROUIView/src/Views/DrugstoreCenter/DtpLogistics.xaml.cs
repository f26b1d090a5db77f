/*
 * A modal window that shows the tracking history for one dispatch number, which is given to the
 * constructor. On load, GetData queries the yyk_dispatchTrach operation of DTPService. It reverses
 * the returned entries, turns each into a LogisticsItem with a parsed date and a status line, and
 * flags the two ends of the list before binding. A call exception, a non-200 code or a missing
 * payload leaves the list unbound and shows a message in the prompt text block. ShowDialog wraps
 * the content over a dimmed, click-to-close layer sized to the owner.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using LORVETRO.Trade.DTP.Entries;
using LORVETRO.Trade.DTP.Entries.RequestEntry;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View.Mode.DTP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.DrugstoreCenter
{
    /// <summary>
    /// DtpLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class DtpLogistics : Window
    {
        private string DispatchNo { set; get; }
        public DtpLogistics(string id)
        {
            InitializeComponent();
            // The id is kept only for the query made when the window loads.
            DispatchNo = id;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The prompt is hidden first, so that it becomes visible only if GetData reports an
            // error.
            this.prompt.Visibility = Visibility.Collapsed;
            List<LogisticsItem> list = GetData(DispatchNo);
            // A null result means an error was already shown, so the list is left unbound.
            if (list != null)
                this.logisticsLB.ItemsSource = list;
        }

        public new bool? ShowDialog()
        {
            // The root content must be a FrameworkElement. It keeps its design size inside the
            // grid that covers the owner.
            FrameworkElement frameElement = Content as FrameworkElement;
            frameElement.Width = this.Width;
            frameElement.Height = this.Height;
            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }
            Border gridContainer = new Border();
            gridContainer.Width = Owner.ActualWidth;
            gridContainer.Height = Owner.ActualHeight;
            gridContainer.Background = Brushes.Black;
            gridContainer.Opacity = 0.3;
            gridContainer.MouseUp += (s, e) =>
            {
                this.Close();
            };

            // The content is detached from the window so that the new grid can take it as a child.
            this.RemoveLogicalChild(frameElement);
            Grid content = new Grid();
            content.Children.Add(gridContainer);
            content.Children.Add(frameElement);
            this.Content = content;
            return base.ShowDialog();
        }

        #region 获取物流数据
        private List<LogisticsItem> GetData(string logisticsId)
        {
            List<LogisticsItem> data = new List<LogisticsItem>();

            ITradeInterface access = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            yyk_dispatchTrachReq req = new yyk_dispatchTrachReq();
            req.dispatchno = logisticsId;
            // Pre-created and passed by ref; the service call may replace it.
            Result<yyk_dispatchTrachRsp> rsp = new Result<yyk_dispatchTrachRsp>();
            try
            {
                access.ExcTrade<yyk_dispatchTrachReq, Result<yyk_dispatchTrachRsp>>("DTPService", "yyk_dispatchTrach", req, ref rsp);
            }
            catch (Exception ex)
            {
                // A failed call is logged, reported in the prompt and returns null, so no items
                // are bound.
                PelveNo.Instance.WriteLog("DTP 获取物流数据", ex, PelveNoTypeEnum.Web);
                this.ShowErrorPromtp("获取物流数据失败！");
                return null;
            }

            // An empty data list passes this check and yields an empty, non-null result, so the
            // list binds with no entries and no prompt.
            if (rsp != null && rsp.code == "200" && rsp.data != null && rsp.data.data != null)
            {
                List<logistics> trachRspList = rsp.data.data;
                // Reverse works in place, so the response's own list is reordered as well.
                trachRspList.Reverse();

                foreach (logistics item in trachRspList)
                {
                    LogisticsItem v = new LogisticsItem();
                    DateTime d; d = new System.DateTime();
                    // The first two elements of time are joined with a space before parsing. If
                    // parsing fails, Date keeps whatever value LogisticsItem starts with.
                    if (System.DateTime.TryParse(item.time[0] + " " + item.time[1], out d))
                    {
                        v.Date = d;
                    }
                    v.LogisticsStatus = item.address + "  " + item.remark;
                    data.Add(v);
                }
            }
            else
            {
                PelveNo.Instance.WriteLog("DTP 获取物流数据 null", PelveNoTypeEnum.Web);
                // Message priority: the outer msg first, then the inner data msg, then the fixed
                // failure text.
                if (rsp != null && rsp.msg != null)
                {
                    this.ShowErrorPromtp(rsp.msg);
                }
                else if (rsp != null && rsp.data != null && rsp.data.msg != null)
                {
                    this.ShowErrorPromtp(rsp.data.msg);
                }
                else
                {
                    this.ShowErrorPromtp("获取物流数据失败！");
                }

                return null;
            }
            // Flags are set after the reversal. Index 0 gets IsEnd and the last index gets
            // IsFirst, so IsFirst marks the entry that came first in the response. With three
            // items, [0] is IsEnd, [1] has neither flag and [2] is IsFirst. With a single item,
            // both flags are true.
            for (var i = 0; i < data.Count; i++)
            {
                if (i == 0)
                {
                    data[i].IsEnd = true;
                }
                else
                {
                    data[i].IsEnd = false;
                }
                if (i == data.Count - 1)
                {
                    data[i].IsFirst = true;
                }
                else
                {
                    data[i].IsFirst = false;
                }
            }
            return data;
        }

        /// <summary>
        /// Shows the text in the prompt block, which stays visible until the next load hides it.
        /// </summary>
        public void ShowErrorPromtp(string error)
        {
            this.prompt.Text = error;
            this.prompt.Visibility = Visibility.Visible;
        }
        #endregion

        private void logisticsLB_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Stops touch over-scroll at the list's boundary from moving the window.
            e.Handled = true;
        }


    }
}
