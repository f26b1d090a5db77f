/*
 * Describes one navigation entry read from configuration and lazily creates the control it stands
 * for. DefaultControl builds an instance once from className, filePath and assembleName through
 * InstanceFactory and caches it. CurrentControl can be replaced at run time and otherwise falls
 * back to that cached default.
 */
using SyreTia.Reflex;

namespace DradaRio.SysPara
{
    /// <summary>
    /// 挂载到导航页面的对象
    /// </summary>
    public class FunItem
    {
        public string Name { get; set; }

        /// <summary>
        /// 显示的名称
        /// </summary>
        public string displayName { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string image { get; set; }

        public string className { get; set; }

        public string assembleName { get; set; }

        public string filePath { get; set; }

        /// <summary>
        /// 1 页面类型，2 直接调用函数类型
        /// </summary>
        public string EntryType { get; set; }

        /// <summary>
        /// 1 默认显示的 2 取句柄时参数的key
        /// </summary>
        public string EntryKey { get; set; }

        /// <summary>
        /// 显示的位置索引
        /// </summary>
        public string displayIndex { get; set; }

        public string funName { get; set; }

        /// <summary>
        /// 用作子按钮级别
        /// </summary>
        public string priority { get; set; }

        /// <summary>
        /// 流程名称
        /// </summary>
        public string FlowName { get; set; }


        private object defaultControl;

        /// <summary>
        /// 获取默认的句柄
        /// </summary>
        public object DefaultControl
        {
            get
            {
                // The first read creates and stores the instance, and later reads return the
                // stored one. If the factory returns null, every read tries again.
                if (defaultControl != null)
                {
                    return this.defaultControl;
                }

                return this.defaultControl = InstanceFactory.Instance.CreateInstance(this.className, this.filePath, this.assembleName, false);
            }
        }

        private object currentControl;

        /// <summary>
        /// 获取动态的句柄
        /// </summary>
        public object CurrentControl
        {
            get
            {
                if (currentControl != null)
                {
                    return this.currentControl;
                }

                // Falls back to the defaultControl field rather than the DefaultControl property,
                // so this yields null until DefaultControl has been read at least once.
                return this.currentControl = defaultControl;
            }
            set
            {
                this.currentControl = value;
            }
        }
    }
}
