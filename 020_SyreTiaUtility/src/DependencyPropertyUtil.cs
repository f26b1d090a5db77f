/*
 * Wraps a typed handler as a PropertyChangedCallback, casting the changed object to T and silently
 * skipping the call when the object is not a T.
 */
using System;
using System.Windows;

namespace SyreTia.Utility
{
    public static class DependencyPropertyUtil
    {
        /// <typeparam name="T">依赖对象类型</typeparam>
        /// <param name="targetMethod">对象转换后的委托</param>
        public static PropertyChangedCallback ProxyMethod<T>(Action<T, DependencyPropertyChangedEventArgs> targetMethod) where T : DependencyObject
        {
            return (d, e) =>
            {
                var obj = d as T;
                if (obj == null)
                    return;
                targetMethod(obj, e);
            };
        }
    }
}
