/*
 * Returns true at once when the message equals its fixed literal, without running the rest of the
 * chain. Any other message is handed to the next strategy.
 */
using System.Collections.Generic;
using SyreTia.Log;

namespace BriviNex.Manager.BusiStrategy.CostControl
{
    /// <summary>
    ///是否连锁自己医生提示
    /// </summary>
    public class IsChainLocalDctStrategy : CostCtrlBase
    {
        public IsChainLocalDctStrategy(CostCtrlBase strategy, Dictionary<string, object> pairs)
            : base(strategy, pairs)
        {
        }

        public override bool Excute(ref string strMessage, Dictionary<string, object> pairs = null)
        {
            bool success = false;

            // Only an exact match counts, and pairs are never read here.
            if (strMessage == "是连锁自己医生")
            {
                success = true;
            }
            else
            {
                success = ContinueExcute(ref strMessage, pairs);
            }

            return success;
        }
    }
}
