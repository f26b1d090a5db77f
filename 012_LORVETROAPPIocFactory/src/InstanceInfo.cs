/*
 * Plain holder for one instance node of a module's XML configuration; IocManager fills its
 * properties from the node through InstanceAnalyze and stores it in BuildFactory under
 * InstanceName.
 */
namespace LORVETRO.APP.IocFactory
{
    /// <summary>
    /// 工厂实例的定义
    /// </summary>
    class InstanceInfo
    {
        #region properties
        /// <summary>
        /// 实例名称
        /// </summary>
        private string instanceName;
        /// <summary>
        /// Used as the dictionary key, so it must be non-null and unique within a module file or
        /// loading fails.
        /// </summary>
        public string InstanceName
        {
            get { return instanceName; }
            set { instanceName = value; }
        }


        /// <summary>
        /// 文件路径
        /// </summary>
        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// dll名称
        /// </summary>
        private string assembleName;
        public string AssembleName
        {
            get { return assembleName; }
            set { assembleName = value; }
        }

        /// <summary>
        /// 接口
        /// </summary>
        private string interfaceName;
        public string Interface
        {
            get { return interfaceName; }
            set { interfaceName = value; }
        }

        /// <summary>
        /// 类全名
        /// </summary>
        private string classFullName;
        public string ClassFullName
        {
            get { return classFullName; }
            set { classFullName = value; }
        }

        /// <summary>
        /// instance是不是启动的时候就要初始化的
        /// </summary>
        private string startInit;
        /// <summary>
        /// Compared with the exact string "true", so any other spelling such as "True" leaves the
        /// instance uncreated at startup.
        /// </summary>
        public string StartInit
        {
            get { return startInit; }
            set { startInit = value; }
        }
        #endregion
    }
}
