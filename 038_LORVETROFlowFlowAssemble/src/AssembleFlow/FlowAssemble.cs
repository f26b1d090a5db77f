/*
 * Tears down a flow assembly that is built around a FlowShowNode. The base teardown runs first;
 * then every node in FlowsTable is detached from its parent show node. Cached data is cleared for
 * every redirect mode, and the whole global cache is also cleared for three of them.
 */
using DradaRio.Flow;
using SyreTia.Log;
using DradaRio.CacheManager;

namespace LORVETRO.Flow.FlowAssemble.AssembleFlow
{
    public class FlowAssemble : AssembleBase
    {
        public FlowAssemble(FlowShowNode n) : base(n)
        {
        }

        public override void UnInit(FlowRedrectMode mode)
        {
            base.UnInit(mode);

            foreach (var flow in this.FlowsTable)
            {
                flow.PerentShowNodeInfo = null;
            }

            GlobalCacheDataMng.Instance.AnyRedrectModeClearData();
            switch(mode)
            {
                // Only these three re-create modes wipe all global cache data; every other mode
                // keeps it after the common clear above.
                case FlowRedrectMode.SkipAllStepReCreateProcess:
                case FlowRedrectMode.ExceptionReCreateProcess:
                case FlowRedrectMode.ReFinishReCreateProcess:
                    {
                        GlobalCacheDataMng.Instance.ClearData();
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
