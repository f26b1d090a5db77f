/*
 * Defines the contract for an assembly: a list of flow nodes with a current step, a name, a
 * reader-writer lock, and string-keyed dictionaries for bound parameters and flow constants. Flow
 * info is set through SetFlowInfo, Init sets the assembly up, and UnInit releases it for a given
 * redirect mode.
 */
using System.Collections.Generic;
using System.Threading;

using SyreTia.Log;
using DradaRio.Flow;
using LORVETRO.Flow.FlowAssemble.FlowNode;

namespace LORVETRO.Flow.FlowAssemble
{
    public interface IAssemble
    {
        /// <summary>
        /// FlowAssemble's UnInit walks this list and sets each node's parent show node to null.
        /// </summary>
        List<FlowAssembleNode> FlowsTable { get; set; }

        FlowAssembleNode CurrentStepNode { get; set; }

        /// <summary>
        /// 装配名
        /// </summary>
        string AssembleName { get; }

        ReaderWriterLockSlim ReaderWriterLock { get; }

        /// <summary>
        /// 流程绑定参数
        /// </summary>
        Dictionary<string, object> BusinessParaDic { get; }

        /// <summary>
        /// 流程中的常量
        /// </summary>
        Dictionary<string, object> FlowConstBusinessDic { get; }


        void SetFlowInfo(FlowInfo info);

        /// <summary>
        ///初始化相关
        /// </summary>
        void Init();

        /// <summary>
        /// 释放相关
        /// </summary>
        void UnInit(FlowRedrectMode mode);
    }
}
