/*
 * Continues the chain only when the remaining count, totalCount minus usedCount, is below
 * threshold. Otherwise, or on a missing or non-int key, it returns false.
 */
using System;
using System.Collections.Generic;
using SyreTia.Log;

namespace BriviNex.Manager.BusiStrategy.CostControl
{
    /// <summary>
    /// 总次数-已用次数 小于阈值
    /// </summary>
    class IsUsedCountOverThresholdStrategy : CostCtrlBase
    {
        public IsUsedCountOverThresholdStrategy(CostCtrlBase strategy, Dictionary<string, object> pairs)
            : base(strategy, pairs)
        {
        }

        public override bool Excute(ref string strMessage, Dictionary<string, object> pairs = null)
        {
            bool success = false;
            int totalCount = 0;
            int usedCount = 0;
            int threshold = 0;

            try
            {
                if (pairs != null)
                {
                    totalCount = (int)pairs["totalCount"];
                    usedCount = (int)pairs["usedCount"];
                    threshold = (int)pairs["threshold"];
                }

                // E.g. total 10, used 8, threshold 3 gives 2 < 3 and continues; with used 5, 5 < 3
                // fails. Null pairs gives 0 < 0 and false.
                if (totalCount - usedCount < threshold)
                {
                    success = ContinueExcute(ref strMessage, pairs);
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("IsUsedCountOverThresholdStrategy Excute ", ex);
            }

            return success;
        }

    }
}
