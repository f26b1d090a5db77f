/*
 * Decides whether an arrears reminder is due and shows it as a modal dialog over a dimmed
 * backdrop, with a layout chosen from the store's ERP info. The static IsArrearsAndPrompt check
 * shares its refusal flag and time with the "not today" button, which gates the reminder for the
 * rest of the day. While the window exists, it listens on the MVVM Light messenger under the
 * "ERPGetQrcode" token and opens a payment window on success, then stops listening on unload. Each
 * button ends the dialog through DialogResult.
 */
using DradaRio.Store;
using LORVETRO.UI.View.ViewMode.DrugstoreCenter;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// S66欠费提醒弹框
    /// </summary>
    public partial class ReminderOfArrearsWindow : Window
    {
        /// <summary>
        /// Returns true only when the user hasn't refused today, ERP calls are needed, and the
        /// store owes money while reminders are on or use is blocked. Example: OweAmount 50 with
        /// OweUse false returns true even if IsOwePrompt is false, and OweAmount 0 always returns
        /// false.
        /// </summary>
        public static bool IsArrearsAndPrompt()
        {
            if (IsUserRefusePrompt)
            {
                //今天不再提醒
                DateTime now = DateTime.Now;
                // Today runs from local midnight to the next midnight, so a refusal at 10:00
                // suppresses the reminder until midnight.
                DateTime todayStart = new DateTime(now.Year, now.Month, now.Day);
                DateTime todayEnd = todayStart.AddDays(1);

                if (lastRefuseTime > todayStart && lastRefuseTime < todayEnd)
                {//今天不再提示
                    return false;
                }
                else
                {//不是今天则设为false,防止长时多次打开软件
                    // A refusal from an earlier day clears the flag, so a session kept open across
                    // midnight starts reminding again.
                    IsUserRefusePrompt = false;
                }
            }

            StoreERPInfo storeERPInfo = StoreInfoDmn.Instance.storeERPInfo;
            if (!storeERPInfo.IsNeedCallErp)
            {//如果不需要调用erp则return false
                return false;
            }

            if (storeERPInfo.OweAmount > 0)
            {//当前欠费大于0
                if (storeERPInfo.IsOwePrompt || !storeERPInfo.OweUse)
                {//弹框展示提示  总店停用门店
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Static, so the refusal lives only in memory for the running process and is shared by
        /// every instance; a restart forgets it.
        /// </summary>
        public static bool IsUserRefusePrompt = false;

        public static DateTime lastRefuseTime;

        public ReminderOfArrearsWindow()
        {
            InitializeComponent();
            // Only messages sent with this token reach OnGetQrCode, and Window_Unloaded removes
            // the registration using the same key.
            Messenger.Default.Register<GetQrcodeResultMessenge>(this, "ERPGetQrcode", this.OnGetQrCode);
        }
        private PayWindow payWindow;
        private void OnGetQrCode(GetQrcodeResultMessenge messenge)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (messenge.status == ERPGetQrcodeResultEnum.Success)
                {
                    if (payWindow != null && payWindow.IsActive)
                    {
                        payWindow.Close();
                    }
                    payWindow = new PayWindow();
                    payWindow.Owner = this;
                    // The payment window's result becomes this dialog's result, and setting it
                    // also closes this reminder.
                    DialogResult = payWindow.ShowDialog();
                }
                else if (messenge.status == ERPGetQrcodeResultEnum.other)
                {
                    // A non-success result shows its message in a prompt owned by this window; any
                    // status other than these two is ignored.
                    PromptWindow2.Instance.SetPromptText(messenge.messenge, theOwner: this);
                }
            }));
        }


        /// <summary>
        /// Declared with new, so the backdrop is built only when the call goes through a
        /// ReminderOfArrearsWindow reference. The content is pinned to its design size, the window
        /// is made to match the owner, and the content is placed over a dimmed backdrop; clicking
        /// the backdrop closes the window without setting DialogResult.
        /// </summary>
        new public bool? ShowDialog()
        {
            var content = this.Content as FrameworkElement;
            content.Width = this.Width;
            content.Height = this.Height;

            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            Border hideBorder = new Border();
            hideBorder.Width = Owner.ActualWidth;
            hideBorder.Height = Owner.ActualHeight;
            hideBorder.Background = Brushes.Black;
            hideBorder.Opacity = 0.3;
            hideBorder.MouseDown += (s, e) =>
            {
                Close();
            };

            RemoveLogicalChild(content);


            Grid grid = new Grid();
            grid.Children.Add(hideBorder);
            grid.Children.Add(content);
            Content = grid;
            return base.ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            StoreERPInfo storeERPInfo = StoreInfoDmn.Instance.storeERPInfo;
            // MonthlyType "1" picks the store's own fee layout and "2" the chain layout; any other
            // value leaves the XAML defaults in place.
            if (storeERPInfo.MonthlyType == "1")
            {//门店自己的费用提示
                feeReminderArea.Visibility = Visibility.Visible;
                stopReminderArea.Visibility = Visibility.Collapsed;

                // When use is blocked, the only way out is the close button for a single store or
                // the return button for a chain, with no continue or not-today option.
                if (!storeERPInfo.OweUse)
                {//门店欠费不可用oweUse false
                    title.Text = "欠费已停机";
                    payPrompt.Visibility = Visibility.Visible;
                    payPrompt.Text = "*如需继续使用，请缴清欠费";
                    payPrompt.Foreground = new SolidColorBrush(Color.FromRgb(241, 83, 83));
                    todayNoPromptBtn.Visibility = Visibility.Collapsed;
                    returnBtn.Visibility = Visibility.Collapsed;
                    continueBtn.Visibility = Visibility.Collapsed;
                    closeBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    // While use is still allowed, the reminder layout appears only if IsOwePrompt
                    // is set; otherwise the defaults stay.
                    if (storeERPInfo.IsOwePrompt)
                    {//门店费用提示
                        title.Text = "欠费提醒";
                        payPrompt.Visibility = Visibility.Collapsed;
                        todayNoPromptBtn.Visibility = Visibility.Visible;
                        returnBtn.Visibility = Visibility.Collapsed;
                        continueBtn.Visibility = Visibility.Visible;
                        closeBtn.Visibility = Visibility.Visible;
                    }
                }
            }
            else if (storeERPInfo.MonthlyType == "2")
            {//连锁门店 (连锁总费用)
                feeReminderArea.Visibility = Visibility.Collapsed;
                stopReminderArea.Visibility = Visibility.Visible;
                if (!storeERPInfo.OweUse)
                {
                    title.Text = "连锁欠费停机";
                    prompt.Text = "本连锁已欠费停机，请联系连锁总部及时充值缴费";
                    payPrompt.Visibility = Visibility.Visible;
                    payPrompt.Text = "*咨询医生暂停服务";
                    payPrompt.Foreground = new SolidColorBrush(Color.FromRgb(132, 132, 132));
                    todayNoPromptBtn.Visibility = Visibility.Collapsed;
                    returnBtn.Visibility = Visibility.Visible;
                    continueBtn.Visibility = Visibility.Collapsed;
                    closeBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (storeERPInfo.IsOwePrompt)
                    {
                        title.Text = "连锁欠费提醒";
                        prompt.Text = "本连锁已欠费，请联系连锁总部及时充值缴费";
                        payPrompt.Visibility = Visibility.Collapsed;
                        todayNoPromptBtn.Visibility = Visibility.Visible;
                        returnBtn.Visibility = Visibility.Collapsed;
                        continueBtn.Visibility = Visibility.Visible;
                        closeBtn.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void returnBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void continueBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Records the refusal in the static fields read by IsArrearsAndPrompt, then still
        /// continues with a true result.
        /// </summary>
        private void todayNoPromptBtn_Click(object sender, RoutedEventArgs e)
        {
            IsUserRefusePrompt = true;
            lastRefuseTime = DateTime.Now;

            this.DialogResult = true;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<GetQrcodeResultMessenge>(this, "ERPGetQrcode", this.OnGetQrCode);
            Messenger.Default.Unregister<GetQrcodeResultMessenge>(this, "ERPGetQrcode", this.OnGetQrCode);
        }
    }
}
