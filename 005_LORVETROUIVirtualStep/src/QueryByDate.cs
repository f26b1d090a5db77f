/*
 * Lets the user pick a date range for prescription record queries. InitResource opens a modal
 * picker preset from the StartDate and EndDate flow strings. The picker's callback checks each
 * choice with CheckDate and writes the strings back to the flow only when it passes. The flow
 * always advances after the dialog closes, keeping the previous range if no valid choice was made;
 * CheckDate is virtual so subclasses can change the rules.
 */
using SyreTia.Log;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using System;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 在线开方记录查询：按日期
    /// </summary>
    public class QueryByDate : StepNodeBase
    {
        /// <summary>
        /// Maximum span in days, also used by QueryByDate2.
        /// </summary>
        protected const int iDayCount = 31;
        DatePickerWindow dtw;
        public DateTime StartDate
        {
            get
            {
                // Starts as now. A non-empty string that fails to parse makes TryParse set
                // DateTime.MinValue, so now survives only when the key is unset or empty.
                DateTime startDate = DateTime.Now;
                try
                {
                    string strBeginDate = GetFlowResource("StartDate") as string;
                    if (!string.IsNullOrEmpty(strBeginDate))
                        DateTime.TryParse(strBeginDate, out startDate);
                }
                catch (Exception)
                {
                }
                return startDate;
            }
        }

        public DateTime EndDate
        {
            get
            {
                // Unlike StartDate, an empty string still reaches TryParse and yields
                // DateTime.MinValue; now survives only when the key is unset.
                var endDate = DateTime.Now;
                try
                {
                    string strEndDate = GetFlowResource("EndDate") as string;
                    if (strEndDate != null)
                        DateTime.TryParse(strEndDate, out endDate);
                }
                catch (Exception)
                {
                }
                return endDate;
            }
        }
        public override void InitResource()
        {
            base.InitResource(); ;
            dtw = new DatePickerWindow();

            dtw.SetStartDate(StartDate);
            dtw.SetEndDate(EndDate);


            dtw.SelectDateCallback += 
                (string startDate, string endDate) => {
                    // Parse throws on strings it cannot read. The flow receives the original
                    // strings, not these parsed values.
                    DateTime beginsDate = DateTime.Parse(startDate);
                    DateTime tpEndDate = DateTime.Parse(endDate);
                    DateTime TodayEndTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    if (CheckDate(beginsDate, tpEndDate))
                    {
                        SetFlowResource("StartDate", startDate);
                        SetFlowResource("EndDate", endDate);
                    }
                };
            dtw.ShowDialog();
            // Runs after the modal picker closes, whether or not any range was accepted.
            OnNextRequest();
        }
        public virtual bool CheckDate(DateTime startDate, DateTime endDate)
        {
            // The end is moved to 23:59:59 so the whole end day counts. Example: a start at
            // midnight of day 1 and an end on day 32 span about 31.99 days and are rejected; an
            // end on day 31 spans about 30.99 and passes.
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
            DateTime TodayEndTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);

            if ((endDate - startDate).TotalDays > iDayCount)
            {
                PromptWindow4.Instance.SetPromptText($"只能查询{iDayCount}天的处方记录", false);
                return false;
            }

            // Reached only when the span is not too long; an end earlier than the start gives a
            // negative span.
            if ((endDate - startDate).TotalSeconds < 0)
            {
                PromptWindow4.Instance.SetPromptText("结束时间不能早于开始时间", false);
                return false;
            }
            // Rejects an end day after today.
            if ((TodayEndTime - endDate).TotalSeconds < 0)
            {
                PromptWindow4.Instance.SetPromptText("结束时间不能晚于当前时间", false);
                return false;
            }
            return true;
        }

        public override void ClearResource()
        {
            dtw?.Close();
        }
    }
}
