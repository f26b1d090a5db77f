/*
 * Builds and serves a tree of navigation views as a singleton. The private constructor reads
 * Config\View\NavigatorCfg.xml and creates the MainNavigator view and every nested element's view
 * through ViewIocFactory. It caches each view under its NavigatorName and records each child's
 * parent name. Reading a view through the indexer then walks up that chain, asking each ancestor
 * to navigate to its child, so fetching a page also brings all its containers to it.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.DataDefine;
using SyreTia.Utility;
using System.Collections.Generic;

namespace DradaRio.View
{
    /// <summary>
    /// 导航容器类
    /// </summary>
    public class NavigatorContainer
    {
        /// <summary>
        /// 私有成员变量
        /// </summary>
        private static NavigatorContainer instance = null;
        /// <summary>
        /// 数据容器
        /// </summary>
        private Dictionary<string, INavigatorView> viewContentDic = new Dictionary<string, INavigatorView>();

        /// <summary>
        /// 待切换的主页面内容
        /// </summary>
        private string strHomeView = "HomePage";

        /// <summary>
        /// 主页面内容
        /// </summary>
        private string strMainView = "MainWindow";

        /// <summary>
        /// 重载索引
        /// </summary>
        /// <param name="key">包含类型名（含命名空间），但是不包含程集全名</param>
        /// <returns>页面对象</returns>
        public INavigatorView this[string key]
        {
            get
            {
                if (viewContentDic.ContainsKey(key))
                {
                    // Fetching has a side effect: every ancestor is navigated before the view is
                    // returned.
                    INavigatorView navigatorContent = this.viewContentDic[key];

                    // 实现对父类视图的导航
                    NavigatorParent(navigatorContent);

                    return navigatorContent;
                }

                return null;
            }
            set
            {
                // Setting an existing key replaces the view, so a name repeated in the
                // configuration keeps the view created last.
                if (!viewContentDic.ContainsKey(key))
                {
                    viewContentDic.Add(key, value);
                }
                else
                {
                    viewContentDic[key] = value;
                }
            }
        }

        private void NavigatorParent(INavigatorView navigator)
        {
            // Example: for MainWindow containing HomePage containing page X, reading X calls
            // HomePage.Navigator(X), then reading HomePage calls MainWindow.Navigator(HomePage).
            // MainWindow has no parent name, which ends the recursion. The parent name must be a
            // registered key, because the dictionary indexer throws for a missing one.
            if (!string.IsNullOrEmpty(navigator.ParentNavigatorName))
            {
                if (viewContentDic[navigator.ParentNavigatorName] != null)
                {
                    viewContentDic[navigator.ParentNavigatorName].Navigator(navigator);
                    NavigatorParent(this[navigator.ParentNavigatorName]);
                }
            }
        }

        /// <summary>
        /// HomeContent偷懒使用
        /// </summary>
        public INavigatorView HomeContent
        {
            get
            {
                return this[strHomeView];
            }
        }

        /// <summary>
        /// mainWindow偷懒使用
        /// </summary>
        public INavigatorView MainContent
        {
            get
            {
                return this[strMainView];
            }
        }

        /// <summary>
        /// 单例获取当前类的属性
        /// </summary>
        public static NavigatorContainer Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new NavigatorContainer(), null);
                    }

                }
                return instance;
            }
        }

        private static object SyncRoot = new object();

        private NavigatorContainer()
        {
            // Loading runs inside the Instance lock on first access, so the whole tree exists
            // before any caller sees the container.
            this.ReadNavigatorCfg();
        }

        private void ReadNavigatorCfg()
        {
            string filePath = AppDirectory.GetBaseDir(true) + "Config\\View\\NavigatorCfg.xml";
            var xdoc = XmlDeal.GetXDocument(filePath);
            System.Xml.Linq.XElement parElement = XmlDeal.GetXElement(xdoc, "MainNavigator");
            if (parElement != null)
            {
                // Every element read here and below must carry a NavigatorName attribute, since
                // Value is read without a null check.
                string strClassName = parElement.Attribute("NavigatorName").Value;
                INavigatorView navigator = ViewIocFactory.GetInstance(strClassName, false) as INavigatorView;

                if (navigator != null)
                {
                    // 容器缓存一份
                    this[strClassName] = navigator;

                    // 为子页面赋值页面名称
                    ParaSubNavigator(parElement, strClassName);
                }
            }
        }

        private void ParaSubNavigator(System.Xml.Linq.XElement parentNode, string strParentName)
        {
            foreach (System.Xml.Linq.XElement xe in parentNode.Elements())
            {
                string strClassName = xe.Attribute("NavigatorName").Value;

                INavigatorView navigator = ViewIocFactory.GetInstance(strClassName, false) as INavigatorView;
                // A view the factory cannot produce as an INavigatorView is skipped together with
                // its whole subtree.
                if (navigator != null)
                {
                    // The root view never gets a parent name, which is what stops NavigatorParent
                    // at the top.
                    navigator.ParentNavigatorName = strParentName;

                    // 容器缓存一份
                    this[strClassName] = navigator;

                    // 解析下一代
                    ParaSubNavigator(xe, strClassName);
                }
            }
        }
    }
}
