/*
 * Walks the WPF visual tree through VisualTreeHelper to find the nearest ancestor of a type, all
 * descendants of a type, the direct children of a type, or the first descendant of a type with a
 * given Name.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyreTia.Utility
{
    public class ElementHelper
    {
        /// <summary>
        /// 获取父级指定类型的对象
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj) where T : FrameworkElement
        {
            // The search starts at the parent, so obj itself is never returned even when it is a
            // T; the nearest matching ancestor wins, and null means the root was reached.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            while (parent != null)
            {
                if (parent is T)
                {
                    return (T)parent;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// 获取所有后续类型为T的子级
        /// </summary>
        public static List<T> GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    childList.Add((T)child);
                }

                // Recursion runs for every child, matching or not, so a T nested inside another T
                // is also collected; the list comes out depth-first, with each parent before its
                // children.
                childList.AddRange(GetChildObjects<T>(child));
            }
            return childList;
        }

        /// <summary>
        /// 获取下一级类型为T的子级
        /// </summary>
        public static List<T> GetFirstFloorChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();

            // Only direct children are tested; their descendants are not visited.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    childList.Add((T)child);
                }
            }
            return childList;
        }

        /// <summary>
        /// 获取指定名称的元素
        /// </summary>
        public static T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;
            grandChild = null;

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                // A null or empty name matches the first T found. A T whose Name differs is not a
                // dead end: the else branch still searches inside it, depth first, and the first
                // hit anywhere below returns at once.
                if ((child is T) && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }
                else
                {
                    grandChild = GetChildObject<T>(child, name);
                    if (grandChild != null)
                    {
                        return grandChild;
                    }
                }
            }

            // Null when no descendant of type T with that name exists.
            return null;
        }
    }
}
