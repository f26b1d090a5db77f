/*
 * Passes on to the next strategy only while usedCount is below totalCount. Otherwise, or on any
 * error, it returns false.
 */
using System;
using System.Collections.Generic;
using SyreTia.Log;

namespace BriviNex.Manager.BusiStrategy.CostControl
{
    /// <summary>
    /// 超出次数
    /// </summary>
    public class ExceededCountOverStrategy : CostCtrlBase
    {
        public ExceededCountOverStrategy(CostCtrlBase strategy, Dictionary<string, object> pairs)
            : base(strategy, pairs)
        {
        }

        public override bool Excute(ref string strMessage, Dictionary<string, object> pairs = null)
        {
            bool success = false;
            int usedCount = 0;
            int totalCount = 0;

            try
            {
                // With null pairs both counts stay 0, so 0 < 0 fails and the result is false.
                if (pairs != null)
                {
                    usedCount = (int)pairs["usedCount"];
                    totalCount = (int)pairs["totalCount"];
                }

                // E.g. used 3 of 5 continues, and used 5 of 5 returns false. A missing key or
                // non-int value throws, is logged, and gives false.
                if (usedCount < totalCount)
                {
                    success = ContinueExcute(ref strMessage, pairs);
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ExceededCountOverStrategy Excute ", ex);
            }

            return success;
        }

    }
}
