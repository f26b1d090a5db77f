/*
 * Keeps at most one System.Threading.Timer per string key. Registering under a key disposes and
 * drops any timer already held there. End disposes and removes one by key. Every access to the map
 * takes the same lock as singleton creation.
 */
using System.Collections.Generic;

namespace DradaRio
{
    /// <summary>
    /// 线程计时管理。线程计时器请放到此管理器里
    /// </summary>
    public class ThreadingTimerDmn
    {
        static object SyncRoot = new object();
        private static ThreadingTimerDmn instance;
        public static ThreadingTimerDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new ThreadingTimerDmn(),
                                                                     null);
                    }
                }
                return instance;
            }
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }
        /// <summary>
        /// Not thread-safe by itself. The SyncRoot lock around each access is what guards it.
        /// </summary>
        Dictionary<string, System.Threading.Timer> timers = null;
         
        public ThreadingTimerDmn()
        {
            timers = new Dictionary<string, System.Threading.Timer>();
        }

        /// <summary>
        /// 注册ThreadingTimer，用于结束上次
        /// </summary>
        /// <param name="t"></param>
        public void Register(string key, System.Threading.Timer t)
        {
            // Monitor locks are reentrant, so calling End while this lock is held does not
            // deadlock.
            lock (SyncRoot)
            {
                // A null or empty key, or a null timer, is ignored silently.
                if (string.IsNullOrEmpty(key) || t == null) return;
                // Disposing the old timer stops its callbacks, so two timers never run under one
                // key.
                End(key);
                if (timers.ContainsKey(key))
                {
                    timers[key] = t;
                } 
                else
                {
                    timers.Add(key, t);
                }
            }
        }

        /// <summary>
        /// 结束已注册线程计时器
        /// </summary>
        /// <param name="key"></param>
        public void End(string key)
        {
            lock (SyncRoot)
            {
                if (string.IsNullOrEmpty(key)) return;
                if (!timers.ContainsKey(key)) return;
                var v = timers[key];
                // A key mapped to null stays in the map. Only a real timer is removed and
                // disposed.
                if (v == null) return;
                timers.Remove(key);
                v.Dispose(); 
            }
        }
    }
}
