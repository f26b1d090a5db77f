/*
 * Holds one module entry from the main IoC file: ModuleName becomes the BuildFactory lookup key,
 * and ConfigName is the module's XML file name relative to the module folder.
 */
namespace LORVETRO.APP.IocFactory
{
    /// <summary>
    /// 模块只要模块的名称
    /// 而模块对于的文件名称
    /// </summary>
    public class ModuleInfo
    {
        #region properties

        /// <summary>
        /// 模块名称
        /// </summary>
        private string moduleName;
        public string ModuleName
        {
            get { return moduleName; }
            set { moduleName = value; }
        }

        /// <summary>
        /// 文件名称
        /// </summary>
        private string configName;
        public string ConfigName
        {
            get { return configName; }
            set { configName = value; }
        }
        #endregion
    }
}
