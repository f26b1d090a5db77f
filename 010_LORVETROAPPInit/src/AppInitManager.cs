/*
 * Keeps one shared AppInitManager that is created on first use. Its InitApp gets a list of workers
 * from InitWorkerFactory and runs each worker's DoInitWork in order. InitApp returns true only if
 * no worker returned false.
 */
using System.Collections.Generic;
using System.Threading;
using LORVETRO.APP.Init.InitWorkers;

namespace LORVETRO.APP.Init
{
    /// <summary>
    /// 应用程序初始化管理类
    /// 展现类初始化的时候做的初始化工作，由这个类管理
    /// </summary>
    public class AppInitManager
    {
        private static AppInitManager instance;
        private static object SyncRoot = new object();

        public static AppInitManager Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        // The lock already lets only one caller create the instance at a time.
                        // CompareExchange still stores the new object only if the field is null.
                        Interlocked.CompareExchange(ref instance, new AppInitManager(), null);
                    }
                }
                return instance;
            }
        }

        public bool InitApp()
        {
            bool ret = true;
            List<IInitWorker> initWorkers = InitWorkerFactory.BuildInitWorkers();
            // A worker that fails does not stop the loop, so later workers still run. With no
            // workers, ret stays true.
            foreach (IInitWorker w in initWorkers)
            {
                if (!w.DoInitWork())
                {
                    ret = false;
                }
            }
            return ret;
        }
    }
}
