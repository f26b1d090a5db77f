/*
 * Keeps one shared registry of cache objects, at most one per runtime type, so they can all be
 * cleared together. Callers register caches through AddData on Instance, and ClearData or
 * AnyRedrectModeClearData forwards the matching call to every registered cache. All three methods
 * take the same lock, so registration and clearing never overlap.
 */
using System;
using System.Collections.Generic;

using SyreTia.DataDefine;

namespace DradaRio.CacheManager
{
    public class GlobalCacheDataMng
    {
        /// <summary>
        /// Keyed by each cache's runtime type, so two objects of the same concrete class share one
        /// slot.
        /// </summary>
        private Dictionary<Type, IFTClear> DataCacheDic = new Dictionary<Type, IFTClear>();

        private static GlobalCacheDataMng instance;
                                                                  
        private static object SyncRoot = new object();

        public static GlobalCacheDataMng Instance
        {
            get
            {
                // Every access takes this lock, even after the instance exists.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance,
                                                                     new GlobalCacheDataMng(), null);
                    }
                }
                return instance;
            }
        }
        public void AddData(IFTClear database)
        {
            lock (lockobject)
            {
                // A later cache of an already registered type is ignored and the first stays; a
                // null argument throws at GetType.
                if (DataCacheDic.ContainsKey(database.GetType()) == false)
                {
                    DataCacheDic.Add(database.GetType(), database);
                }
            }

        }

        public void ClearData()
        {
            lock (lockobject)
            {
                foreach (KeyValuePair<Type, IFTClear> item in DataCacheDic)
                {
                    item.Value.Clear();
                }
            }
        }

        public void AnyRedrectModeClearData()
        {
            lock (lockobject)
            {
                foreach (KeyValuePair<Type, IFTClear> item in DataCacheDic)
                {
                    item.Value.AnyRedrectModeClear();
                }
            }
        }

        /// <summary>
        /// Guards the dictionary, separately from SyncRoot, which only guards creation of the
        /// instance.
        /// </summary>
        private static object lockobject = new object();
    }
}
