/*
 * Continues the chain only when pairs holds isContinue = true. False, null pairs, a missing key or
 * a non-bool value all give false, and exceptions are logged.
 */
using System;
using System.Collections.Generic;
using SyreTia.Log;

namespace BriviNex.Manager.BusiStrategy.CostControl
{
    /// <summary>
    /// 扣次费用继续
    /// </summary>
    public class IsUsageCountOverContinueStrategy : CostCtrlBase
    {
       public IsUsageCountOverContinueStrategy(CostCtrlBase strategy, Dictionary<string, object> pairs)
            : base(strategy, pairs)
        {
        }

        public override bool Excute(ref string strMessage, Dictionary<string, object> pairs = null)
        {
            bool success = false;
            bool isContinue = false;

            try
            {
                if (pairs != null)
                {
                    isContinue = (bool)pairs["isContinue"];
                }

                // When isContinue is true the result is whatever the rest of the chain returns,
                // which is true if there is no next strategy.
                if (isContinue)
                {
                    success = ContinueExcute(ref strMessage, pairs);
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("IsUsageCountOverContinueStrategy Excute ", ex);
            }

            return success;
        }

    }
}
