/*
 * Uses the parent's rules when DrugSelectType is 1. Otherwise it accepts any end that is not
 * before the start and not after today, and limits the start to within iDayCount days of the end
 * of today rather than of the chosen end.
 */
using SyreTia.Log;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using System;
using System.Windows;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 处方记录查询：按日期,线下+线上 
    /// </summary>
    public class QueryByDate2 : QueryByDate
    {
        public int DrugSelectType
        {
            get
            {
                var ret = -1;
                try
                {
                    // A missing value unboxes null and throws. The catch leaves -1, which takes
                    // the relaxed rules.
                    ret = (int)GetFlowResource("DrugSelectType");
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }

        public override bool CheckDate(DateTime startDate, DateTime endDate)
        {
            if (DrugSelectType == 1)
            {
                return base.CheckDate(startDate, endDate);
            }

            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
            DateTime TodayEndTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);

            if ((endDate - startDate).TotalSeconds < 0)
            {
                PromptWindow4.Instance.SetPromptText("结束时间不能早于开始时间", false);
                return false;
            }
            if ((TodayEndTime - endDate).TotalSeconds < 0)
            {
                PromptWindow4.Instance.SetPromptText("结束时间不能晚于当前时间", false);
                return false;
            }

            // Example: a start at midnight 30 days before today gives about 30.99 days and passes;
            // 31 days before gives about 31.99 and is rejected.
            if ((TodayEndTime - startDate).TotalDays > iDayCount)
            {
                PromptWindow4.Instance.SetPromptText($"只能查询{iDayCount}天之内的处方记录", false);
                return false;
            }
            return true;
        }
    }
}
