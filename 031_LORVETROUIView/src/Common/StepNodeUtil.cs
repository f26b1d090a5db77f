/*
 * Reads flow data kept on a StepNodeBase by key and turns it into a bool or an int. When the node,
 * key or stored value is missing or unusable, it returns a fallback instead of throwing. Both
 * helpers read the value's ToString text and swallow any exception from GetFlowResource.
 */
using LORVETRO.UI.StepNode;

namespace LORVETRO.UI.View.Common
{
    /// <summary>
    /// 工作节点工具类
    /// </summary>
    public class StepNodeUtil
    {

        #region 方法

        /// <summary>
        /// 从StepNode上获取bool类型的流转数据
        /// </summary>
        /// <param name="node">工作节点</param>
        /// <param name="key">流转数据key</param>
        /// <param name="trueValueStr">存储在流转数据中表示bool值true的值</param>
        /// <returns>key对应的bool值</returns>
        public static bool GetBoolFlowValue(StepNodeBase node, string key, string trueValueStr = "1")
        {
            if (node == null || string.IsNullOrEmpty(key)) {
                return false;
            }

            if (string.IsNullOrEmpty(trueValueStr))
            {
                trueValueStr = "1";
            }

            bool result = false;
            try
            {
                // This is an exact, case-sensitive text match: a stored 1 gives "1" and returns
                // true, while "true" or a missing key (null) returns false under the default
                // marker.
                if (node.GetFlowResource(key)?.ToString() == trueValueStr)
                {
                    result = true;
                }
            }
            catch { }


            return result;
        }

        /// <summary>
        /// 获取int流转数据
        /// </summary>
        /// <param name="node">工作节点</param>
        /// <param name="key">流转数据key</param>
        /// <param name="defaultValue">无key值时默认返回的int值</param>
        public static int GeIntFlowValue(StepNodeBase node, string key, int defaultValue)
        {
            if (node == null || string.IsNullOrEmpty(key))
            {
                return defaultValue;
            }

            int result = defaultValue;
            try
            {
                // TryParse sets result to 0 on failure, so the default has to be put back; "12"
                // gives 12, while "abc" or a missing key gives defaultValue.
                if (!int.TryParse(node.GetFlowResource(key)?.ToString(), out result))
                {
                    result = defaultValue;
                }
            }
            catch { }
            

            return result;
        }

        #endregion

    }
}
