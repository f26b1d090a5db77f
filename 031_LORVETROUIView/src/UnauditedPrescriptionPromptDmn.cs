/*
 * Keeps the store's unaudited-prescription count and shows or hides a note window by the main
 * window. GetUnAuditRecipeAndShowPrompt, the timed refresh, re-runs the query with the days and
 * type saved by the last GetStoreUnAuditRecipeCount, then updates the note. All window work runs
 * through the application Dispatcher. Clicking the note opens a confirm dialog, whose choices
 * either latch noMoreReminders or hide the note and send three navigation messages in a fixed
 * order.
 */
using LORVETRO.Trade;
using GalaSoft.MvvmLight.Messaging;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.UI.View.Views;
using System;
using System.Windows;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// 未审核处方提醒：查询门店近几天未审核的处方数，有未审核处方时在主窗口右侧显示提醒便签，
    /// 点击便签可选择去处理（转到药店中心的处方记录）、不再提醒或取消
    /// </summary>
    public class UnauditedPrescriptionPromptDmn
    {
        private static UnauditedPrescriptionPromptDmn instance;
        private static readonly object SyncRoot = new object();

        public static UnauditedPrescriptionPromptDmn Instance
        {
            get
            {
                // The lock makes sure that concurrent first accesses still create only one
                // instance.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new UnauditedPrescriptionPromptDmn();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 查询的天数（含今天）
        /// </summary>
        private int days = 3;

        /// <summary>
        /// 查询的处方类型
        /// </summary>
        private int type = 1;

        /// <summary>
        /// 最近一次查到的未审核处方数
        /// </summary>
        public int UnauditedCount { get; private set; }

        /// <summary>
        /// 用户选择了不再提醒
        /// </summary>
        private bool noMoreReminders;

        private double promptWindowTop;

        private UnauditedPrescriptionPromptWindow promptWindow;

        /// <summary>
        /// 查询门店最近 days 天内 type 类处方的未审核数
        /// </summary>
        /// <returns>0 成功，其它为失败码</returns>
        public int GetStoreUnAuditRecipeCount(int days, int type)
        {
            // Saved so that later timed refreshes repeat this same query.
            this.days = days;
            this.type = type;
            var req = new GetStoreUnAuditRecipeCountParam
            {
                storeId = RequestCachData.Instance.storeIDLong,
                startTime = GetUnauditedPrescriptionStartTime().ToString(LORVETRO.UI.StepNode.DateTimeHelper.format1),
                endTime = GetUnauditedPrescriptionEndTime().ToString(LORVETRO.UI.StepNode.DateTimeHelper.format1),
                type = type
            };
            var rsp = new Result<GetStoreUnAuditRecipeCountData, object>();
            int ret = DradaRio.Service.APPMWebService.Instance.CallService("getStoreUnAuditRecipeCount", req, ref rsp);
            // On a failed call UnauditedCount keeps its earlier value; a success with no result
            // counts as 0.
            if (ret == 0)
            {
                UnauditedCount = rsp.result != null ? rsp.result.count : 0;
            }
            return ret;
        }

        /// <summary>
        /// 查询范围的开始：最近 days 天（含今天）第一天的零点
        /// </summary>
        public DateTime GetUnauditedPrescriptionStartTime()
        {
            // With days = 3 this returns midnight two days ago, so today and the two days before
            // it are covered; days = 1 gives today's midnight.
            return DateTime.Today.AddDays(1 - days);
        }

        /// <summary>
        /// 查询范围的结束：现在
        /// </summary>
        public DateTime GetUnauditedPrescriptionEndTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// 提醒便签距主窗口顶部的位置
        /// </summary>
        public void SetPromptWindowTop(double top)
        {
            promptWindowTop = top;
        }

        /// <summary>
        /// 重新查询未审核处方数并刷新提醒（定时消息 GetUnAuditRecipeAndShowPrompt）
        /// </summary>
        public void GetUnAuditRecipeAndShowPrompt(object obj)
        {
            // The return code is not checked, so the prompt shows whatever count is current after
            // the call.
            GetStoreUnAuditRecipeCount(days, type);
            ShowUnauditedPrescriptionPrompt();
        }

        /// <summary>
        /// 有未审核处方且未选择不再提醒时显示提醒便签，否则隐藏
        /// </summary>
        public void ShowUnauditedPrescriptionPrompt()
        {
            // Invoke lets callers on other threads use this and blocks them until the window work
            // is done on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (UnauditedCount <= 0 || noMoreReminders)
                {
                    // HideWindow's own Invoke runs straight away here, because this code is
                    // already on the dispatcher thread.
                    HideWindow();
                    return;
                }
                // The note window is created once, then reused through Show and Hide.
                if (promptWindow == null)
                {
                    promptWindow = new UnauditedPrescriptionPromptWindow();
                    promptWindow.Owner = Application.Current.MainWindow;
                    promptWindow.OnClickPrompt = OnClickPrompt;
                }
                var owner = promptWindow.Owner;
                if (owner != null)
                {
                    // Lines up the note's right edge with the owner's right edge and places its
                    // top at the offset given to SetPromptWindowTop. This uses the note's Width,
                    // not its ActualWidth.
                    promptWindow.Left = owner.Left + owner.ActualWidth - promptWindow.Width;
                    promptWindow.Top = owner.Top + promptWindowTop;
                }
                promptWindow.Show();
            }));
        }

        /// <summary>
        /// 隐藏提醒便签
        /// </summary>
        public void HideWindow()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                promptWindow?.Hide();
            }));
        }

        private void OnClickPrompt()
        {
            var confirm = new UnauditedPrescriptionHandleConfirm();
            confirm.Owner = Application.Current.MainWindow;
            // Nothing in this class resets the flag, so every later refresh keeps the note hidden.
            confirm.NoMoreReminders = () =>
            {
                noMoreReminders = true;
                HideWindow();
            };
            confirm.GoToHandle = () =>
            {
                HideWindow();
                // Sent in this order: open the drug-store centre, then its prescription records,
                // then request the unaudited prescriptions.
                Messenger.Default.Send<object>(null, "GoDrugStoreCenter");
                Messenger.Default.Send<object>(null, "GoPrescriptionRecords");
                Messenger.Default.Send<object>(null, "GetUnauditedPrescriptions");
            };
            // Blocks until the dialog closes; closing it without either callback changes nothing
            // here.
            confirm.ShowDialog();
        }
    }
}
