/*
 * Creates objects by class name through reflection and caches the first object created for each
 * class name in the single shared Instance. The public CreateInstance overloads return the cached
 * object unless isNew is true. Otherwise they call the private CreateInstance, which picks an
 * assembly in this order: by assembly name, then by file path, then the entry assembly.
 * GetInstance only reads the cache and never creates anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
namespace SyreTia.Reflex
{
    /// <summary>
    /// 实例化工厂类
    /// </summary>
    public class InstanceFactory
    {
        /// <summary>
        /// 工厂模式  单实例
        /// </summary>
        private static InstanceFactory _Instance;

        private InstanceFactory()
        {
        }

        /// <summary>
        /// 工厂模式  单实例
        /// </summary>
        public static InstanceFactory Instance
        {
            get
            {
                if (_Instance == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref _Instance, new InstanceFactory(), null);
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 缓存实例
        /// </summary>
        private Dictionary<string, object> instanceCatch = new Dictionary<string, object>();

        /// <summary>
        /// 创建对应的实例
        /// </summary>
        /// <param name="FilePath">程序集路径</param>
        /// <param name="ClassName">程序集类名</param>
        /// <param name="isNew">如果此值为false 优先取缓存中的实例</param>
        public object CreateInstance(string ClassName, string FilePath, bool isNew = false)
        {
            return CreateInstance(ClassName, FilePath, null, isNew);
        }

        /// <summary>
        /// 创建对应的实例
        /// </summary>
        /// <param name="ClassName">程序集类名</param>
        /// <param name="FilePath">程序集路径</param>
        /// <param name="assembleName">程序集名称</param>
        /// <param name="isNew">如果此值为false 优先取缓存中的实例</param>
        public object CreateInstance(string ClassName, string FilePath, string assembleName, bool isNew = false)
        {
            object objValue = null;
            bool isHaveValue = false;
            //是否是新创建
            if (isNew == false)
            {
                // The cache is keyed by class name alone, so a cached object is returned even when
                // FilePath or assembleName differ from the call that created it.
                isHaveValue = instanceCatch.TryGetValue(ClassName, out objValue);
            }

            if (isHaveValue == false)
            {
                // With isNew true a fresh object is returned, but the cache keeps the earlier one,
                // because the private method adds only names not yet present.
                objValue = CreateInstance(ClassName, FilePath, assembleName);
            }

            return objValue;
        }

        /// <summary>
        /// 获得实例
        /// </summary>
        public object GetInstance(string ClassName)
        {
            object objValue = null;
            // Returns null when nothing has been cached for the name.
            instanceCatch.TryGetValue(ClassName, out objValue);
            return objValue;
        }

        /// <summary>
        /// 创建对应的实例
        /// </summary>
        /// <param name="FilePath"> 为null 或 空  表示以程序集去创建</param>
        /// <param name="assembleName">程序集名称</param>
        private object CreateInstance(string ClassName, string FilePath, string assembleName)
        {
            Assembly assembly = null;
            if (string.IsNullOrEmpty(assembleName) == false)
            {
                try
                {
                    // A failed load by assembly name is swallowed, and the method falls through to
                    // the file path.
                    assembly = Assembly.Load(assembleName);
                }
                catch
                {
                    assembly = null;
                }
            }

            if (assembly == null)
            {
                if (!string.IsNullOrEmpty(FilePath))
                {
                    if (!File.Exists(FilePath))
                    {
                        // A missing file whose path has no colon is treated as relative to the
                        // application base directory, e.g. "plugins\A.dll" becomes BaseDirectory +
                        // "plugins\A.dll". If that file is also missing, an exception is thrown.
                        if (FilePath.IndexOf(':') < 0)
                        {
                            FilePath = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, FilePath);
                        }

                        if (!File.Exists(FilePath))
                        {
                            throw new Exception(string.Format("文件{0}不存在无法创建对象", FilePath));
                        }
                    }

                    if (string.IsNullOrEmpty(ClassName))
                    {
                        throw new Exception("传入的类名为空, 系统无法创建对象");
                    }

                    // Assembly.LoadFile requires an absolute path, so a path without a colon is
                    // prefixed with the base directory here as well.
                    if (FilePath.IndexOf(':') < 0)
                    {
                        FilePath = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, FilePath);
                    }
                    assembly = Assembly.LoadFile(FilePath);
                }
                else
                {
                    // With neither a loadable assembly name nor a path, the type is looked up in
                    // the entry assembly.
                    assembly = Assembly.GetEntryAssembly();
                }
            }

            if (assembly == null)
                throw new Exception(string.Format("加载程文件:{0} 创建程序集失败", FilePath));

            try
            {
                // Assembly.CreateInstance expects the namespace-qualified type name and returns
                // null when no such type exists. That null raises the exception below, which the
                // catch turns into a null return, as it does for any constructor failure.
                object obj = assembly.CreateInstance(ClassName);
                if (obj == null)
                {
                    throw new Exception(string.Format("类型:{0} 反射创建对象失败", ClassName));
                }
                if (instanceCatch.ContainsKey(ClassName) == false)
                {
                    instanceCatch.Add(ClassName, obj);
                }
                return obj;
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
