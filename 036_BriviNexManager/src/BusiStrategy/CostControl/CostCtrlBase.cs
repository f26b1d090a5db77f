/*
 * Base of the cost-control chain. Each strategy checks a condition, then returns true, false, or
 * the result of a next strategy (strategyBase). For choice steps it may instead return the result
 * of an alternative (anotherStrategyBase). The message string is passed by ref through the whole
 * chain, so any strategy can change it.
 */
using System.Collections.Generic;
using SyreTia.Log;

namespace BriviNex.Manager.BusiStrategy.CostControl
{
    public abstract class CostCtrlBase
    {
        protected CostCtrlBase strategyBase;
        protected CostCtrlBase anotherStrategyBase;
        protected Dictionary<string, object> myPairs;

        public CostCtrlBase(CostCtrlBase strategy, Dictionary<string, object> pairs)
        {
            myPairs = pairs;
            strategyBase = strategy;
        }

        public CostCtrlBase(CostCtrlBase strategy, CostCtrlBase anotherStrategy, Dictionary<string, object> pairs)
        {
            myPairs = pairs;
            strategyBase = strategy;
            anotherStrategyBase = anotherStrategy;
        }

        public abstract bool Excute(ref string strMessage, Dictionary<string, object> pairs = null);

        /// <summary>
        /// 执行下一个算法
        /// </summary>
        /// <returns></returns>
        protected virtual bool ContinueExcute(ref string strMessage, Dictionary<string, object> pairs)
        {
            // An empty next link ends the chain with true. The next strategy receives null pairs
            // rather than the pairs received here.
            return strategyBase == null ? true : strategyBase.Excute(ref strMessage, null);
        }

        /// <summary>
        /// 选择该策略其他的策略(只属于选择条件)
        /// </summary>
        /// <returns></returns>
        protected virtual bool ContinueAnotherExcute(ref string strMessage, Dictionary<string, object> pairs)
        {
            // The same rule applies to the alternative branch.
            return anotherStrategyBase == null ? true : anotherStrategyBase.Excute(ref strMessage, null);
        }
    }
}
