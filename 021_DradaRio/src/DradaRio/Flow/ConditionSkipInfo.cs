/*
 * Pairs a result key with the step number to jump to when that key matches, for use in a step's
 * next or back skip lists.
 */
namespace DradaRio.Flow
{
    /// <summary>
    /// 满足条件进入下一步骤
    /// </summary>
    public class ConditionSkipInfo
    {
        ushort _SkipStepNodeNumber;
        public string ConditionKey//满足某个返回值的Key 
        {
            get
            {
                return _ConditionKey;
            }
            set
            {
                _ConditionKey = value;
            }
        }
        public ushort SkipStepNodeNumber//跳转的步骤节点
        {
            get
            {
                return _SkipStepNodeNumber;
            }
            set
            {
                _SkipStepNodeNumber = value;
            }
        }
        /// <summary>
        /// Defaults to an empty string, while SkipStepNodeNumber defaults to 0.
        /// </summary>
        string _ConditionKey = "";
    }
}
