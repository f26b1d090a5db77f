/*
 * Returns a new, empty list on each call, so InitApp has no workers to run.
 */
using System.Collections.Generic;

using LORVETRO.APP.Init.InitWorkers;

namespace LORVETRO.APP.Init
{
    public static class InitWorkerFactory
    {
        //创建各种初始化方式的工人
        public static List<IInitWorker> BuildInitWorkers()
        {
            List<IInitWorker> workers = new List<IInitWorker>();

            return workers;
        }
    }
}
