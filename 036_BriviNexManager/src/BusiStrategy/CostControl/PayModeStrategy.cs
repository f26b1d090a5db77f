/*
 * Chooses by the message. One literal returns true directly, two others run the rest of the chain
 * and then prefix the resulting message, and any other message returns false with the message
 * unchanged.
 */
using System.Collections.Generic;
using SyreTia.Log;

namespace BriviNex.Manager.BusiStrategy.CostControl
{
    /// <summary>
    /// 扣费模式 策略模式
    /// </summary>
    public class PayModeStrategy : CostCtrlBase
    {
        public PayModeStrategy(CostCtrlBase strategy, Dictionary<string, object> pairs)
            : base(strategy, pairs)
        {
        }

        public override bool Excute(ref string strMessage, Dictionary<string, object> pairs = null)
        {
            bool success = false;

            if (strMessage == "包月")
            {
                success = true;
            }
            else if (strMessage == "连锁")
            {
                success = ContinueExcute(ref strMessage, pairs);
                // The prefix is added after the chain runs, so it goes in front of whatever
                // message the later strategies left.
                strMessage = "本连锁" + strMessage;
            }
            else if (strMessage == "单店")
            {
                success = ContinueExcute(ref strMessage, pairs);
                strMessage = "本店" + strMessage;
            }

            return success;
        }
    }
}
