/*
 * Base for flow assemblies. It holds the step node table, the current step and two dictionaries:
 * per-run business parameters guarded by the shared reader-writer lock, and constants copied in
 * from the flow file. The factory calls SetFlowInfo only after filling the tables. UnInit empties
 * the per-run dictionary under the write lock and leaves the constants in place.
 */
using System.Collections.Generic;
using System.Threading;
using DradaRio.Flow;
using LORVETRO.Flow.FlowAssemble.FlowNode;

namespace LORVETRO.Flow.FlowAssemble
{
    public abstract class AssembleBase : IAssemble
    {
        private ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();


        protected FlowInfo _assembleInfo;

        private Dictionary<string, object> businessParaDic = new Dictionary<string, object>();

        private Dictionary<string, object> flowConstBusinessDic = new Dictionary<string, object>();

        protected FlowShowNode baseShowInfo;

        public List<FlowAssembleNode> FlowsTable { get;set; }

        /// <summary>
        /// 当前执行到的步奏节点
        /// </summary>
        public FlowAssembleNode CurrentStepNode { get; set;}

        /// <summary>
        /// 组装名称
        /// </summary>
        public string AssembleName
        {
            // Throws NullReferenceException until SetFlowInfo has been called.
            get { return _assembleInfo.FlowName; }
        }

        public AssembleBase(FlowShowNode showInfo)
        {
            this.baseShowInfo = showInfo;
        }

        #region IAssemble 成员

        public ReaderWriterLockSlim ReaderWriterLock
        {
            get { return readerWriterLock; }
        }

        public Dictionary<string, object> BusinessParaDic
        {
            get { return businessParaDic; }
        }

        public Dictionary<string, object> FlowConstBusinessDic
        {
            get { return flowConstBusinessDic; }
        }

        public void SetFlowInfo(FlowInfo info)
        {
            this._assembleInfo = info;
        }

        public virtual void Init()
        {
        }

        /// <summary>
        /// Only BusinessParaDic is cleared; FlowConstBusinessDic and FlowsTable survive, so the
        /// same instance can run the flow again.
        /// </summary>
        public virtual void UnInit(FlowRedrectMode mode)
        {
            try
            {
                readerWriterLock.EnterWriteLock();

                businessParaDic.Clear();
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }
        }

        #endregion
    }
}
