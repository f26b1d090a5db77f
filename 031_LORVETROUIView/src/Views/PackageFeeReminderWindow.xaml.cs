/*
 * Decides whether a package-fee reminder should appear and shows it as a modal dialog over a
 * dimmed backdrop. IsPrompt reads the cost and ERP info held by StoreInfoDmn.Instance and consults
 * IsUserRefusePromptToday, which reads the static refusal flag and time that the today-no-prompt
 * button sets. On load, deviceState picks the title and visible buttons, and MonthlyType picks how
 * the total and used areas are laid out. Continue and today-no-prompt make ShowDialog return true;
 * close and return make it return false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DradaRio.Store;
using SyreTia.Log;
using LORVETRO.Trade.ERP.Entries;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using DradaRio.User;
using GalaSoft.MvvmLight.Messaging;
using LORVETRO.UI.View.ViewMode.DrugstoreCenter;
using GalaSoft.MvvmLight.CommandWpf;
using LORVETRO.UI.View.Views.Home;
using Newtonsoft.Json;
using LORVETRO.UI.View.Common;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// PackageFeeReminderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PackageFeeReminderWindow : Window
    {
        /// <summary>
        /// Set when the user asks not to be reminded today. Being static, it is shared by all
        /// instances and lasts only as long as the process.
        /// </summary>
        public static bool IsUserRefusePrompt;
        /// <summary>
        /// Time of the last refusal; it is only read while IsUserRefusePrompt is true.
        /// </summary>
        static DateTime lastRefuseTime;

        public PackageFeeReminderWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The order of checks matters. No ERP call means no prompt. deviceState "1" prompts even
        /// after a refusal today. Only costRemind "2" honours the refusal. Every other combination
        /// returns false.
        /// </summary>
        public static bool IsPrompt()
        {
            StoreERPInfo erpInfo = StoreInfoDmn.Instance.storeERPInfo;
            if (!erpInfo.IsNeedCallErp) return false;

            ERPStoreCostRSP costInfo = StoreInfoDmn.Instance.ERPStoreCostRSP;
            if (costInfo.deviceState == "1")
            {
                return true;
            }
            if (costInfo.costRemind == "2")
            {
                if (!IsUserRefusePromptToday()) return true;
            }
            return false;
        }

        /// <summary>
        /// 用户今天是否还要提示
        /// </summary>
        /// <returns></returns>
        public static bool IsUserRefusePromptToday()
        {
            // Clears a refusal made on another calendar day. Example: refused yesterday at 10:00
            // and checked today at 09:00 gives startTime today 00:00; lastRefuseTime is earlier,
            // so the flag resets and the method returns false.
            if (IsUserRefusePrompt)
            {
                DateTime now = DateTime.Now;
                DateTime startTime = new DateTime(now.Year, now.Month, now.Day);
                DateTime endTime = startTime.AddDays(1);
                if (lastRefuseTime < startTime || lastRefuseTime > endTime)
                {
                    IsUserRefusePrompt = false;
                }
            }
            return IsUserRefusePrompt;
        }

        /// <summary>
        /// Builds the same overlay as the other dialogs: content pinned to its designed size,
        /// window sized to the owner, and a black border at 0.3 opacity behind the content that
        /// closes the dialog when clicked.
        /// </summary>
        public new bool? ShowDialog()
        {
            FrameworkElement fe = this.Content as FrameworkElement;
            fe.Width = this.Width;
            fe.Height = this.Height;

            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
                WindowState = WindowState.Maximized;
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            Border border = new Border
            {
                Width = Owner.ActualWidth,
                Height = Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3
            };

            border.MouseDown += (s, e) =>
            {
                Close();
            };
            RemoveLogicalChild(fe);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(fe);
            Content = grid;
            return base.ShowDialog();
        }


        /// <summary>
        /// Values are copied as given from ERPStoreCostRSP. Any exception is logged and swallowed,
        /// so the dialog still opens with whatever was set before the failure.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ERPStoreCostRSP costInfo = StoreInfoDmn.Instance.ERPStoreCostRSP;
                totallNumber.Text = costInfo.total;
                usedNumber.Text = costInfo.storeUsed;
                payPrompt.Text = costInfo.promptInfo;
                PelveNo.Instance.WriteLog("PackageFeeReminderWindow Window_Loaded costInfo.deviceState " + costInfo?.deviceState);
                // deviceState "2" offers the today-no-prompt, continue and close buttons; "1"
                // shows the extra prompt text and only the return button. Other values keep the
                // XAML defaults.
                if (costInfo.deviceState == "2")
                {
                    title.Text = "套餐费用提醒";
                    prompt.Visibility = Visibility.Collapsed;
                    todayNoPromptBtn.Visibility = Visibility.Visible;
                    returnBtn.Visibility = Visibility.Collapsed;
                    continueBtn.Visibility = Visibility.Visible;
                    closeBtn.Visibility = Visibility.Visible;
                }
                else if (costInfo.deviceState == "1")
                {
                    title.Text = "停机提醒";
                    prompt.Visibility = Visibility.Visible;
                    todayNoPromptBtn.Visibility = Visibility.Collapsed;
                    returnBtn.Visibility = Visibility.Visible;
                    continueBtn.Visibility = Visibility.Collapsed;
                    closeBtn.Visibility = Visibility.Collapsed;
                }

                StoreERPInfo erpInfo = StoreInfoDmn.Instance.storeERPInfo;
                PelveNo.Instance.WriteLog("PackageFeeReminderWindow Window_Loaded erpInfo.MonthlyType " + erpInfo?.MonthlyType);
                // MonthlyType "1" shows the total column and divider, with usedArea in column 1.
                // "2" hides them and spans usedArea across columns 0 and 1. Other values leave the
                // layout unchanged.
                if (erpInfo.MonthlyType == "1")
                {
                    totalArea.Visibility = Visibility.Visible;
                    splitLine.Visibility = Visibility.Visible;
                    Grid.SetColumn(usedArea, 1);
                    Grid.SetColumnSpan(usedArea, 1);
                }
                else if (erpInfo.MonthlyType == "2")
                {
                    totalArea.Visibility = Visibility.Collapsed;
                    splitLine.Visibility = Visibility.Collapsed;
                    Grid.SetColumn(usedArea, 0);
                    Grid.SetColumnSpan(usedArea, 2);
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("PackageFeeReminderWindow Window_Loaded ", ex);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void continueBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void returnBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void todayNoPromptBtn_Click(object sender, RoutedEventArgs e)
        {
            // Records the refusal but still returns true, so the caller proceeds as it would with
            // continue. IsUserRefusePromptToday keeps the refusal in force until the day changes.
            IsUserRefusePrompt = true;
            lastRefuseTime = DateTime.Now;
            DialogResult = true;
        }
    }
}
