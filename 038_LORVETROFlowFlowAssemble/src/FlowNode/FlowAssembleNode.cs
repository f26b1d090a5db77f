/*
 * Holds one step of an assembled flow: its fixed current, back and next step numbers, the step
 * object, conditional jump lists and sub-flow slots keyed by alias. Display info comes from two
 * places, a node of its own given at construction and a parent node the factory may assign later.
 * The parent node is preferred whenever it is set.
 */
using System;
using System.Collections.Generic;

using DradaRio.Flow;
using LORVETRO.Flow.FlowAssemble;
using VTM.Flow.StepInterface;
using SyreTia.Reflex;
using SyreTia.Log;
using LORVETRO.Flow.FlowAssemble.FlowAssembleFactory;
using DradaRio;
using SyreTia.Utility;

namespace LORVETRO.Flow.FlowAssemble.FlowNode
{
    /// <summary>
    /// 流程中步骤节点对应的步骤信息
    /// 一个流程由多个FlowAssembleNode构成
    /// </summary>
    public class FlowAssembleNode
    {
        /// <summary>
        /// 前一步的步骤
        /// </summary>
        private readonly UInt16 _StepBack;

        /// <summary>
        /// 后一步的步骤
        /// </summary>
        private readonly UInt16 _StepNext;

        /// <summary>
        /// 步骤接口
        /// </summary>
        private IStepNodeBase _StepNode;

        /// <summary>
        /// 当前步骤
        /// </summary>
        private readonly UInt16 _CurStep;

        /// <summary>
        /// 子流程,即业务嵌套的流程，组装流程的时候默认都是为空
        /// </summary>
        public Dictionary<string, IAssemble> SubFlow;
        /// <summary>
        /// Last value returned by ShowNodeInfo; the getter recomputes it on every read.
        /// </summary>
        private FlowShowNode _ShowNodeInfo;
        private FlowShowNode _SelfShowNodeInfo = null;
        private FlowShowNode _PerentShowNodeInfo = null;
        private bool _UseMeShowNode = false;

        /// <summary>
        /// Jump targets chosen by condition key, filled by the factory from the step's
        /// SwitchNextNumber and SwitchBackNumber entries.
        /// </summary>
        private List<ConditionSkipInfo> _NextConditionSkip = new List<ConditionSkipInfo>();
        private List<ConditionSkipInfo> _BackConditionSkip = new List<ConditionSkipInfo>();

        public FlowAssembleNode(UInt16 back, UInt16 next, UInt16 cur, bool useMeShowNode, IStepNodeBase iStepNode, FlowShowNode ShowInfo)
        {
            _StepBack = back;
            _StepNext = next;
            _CurStep = cur;
            _StepNode = iStepNode;
            _SelfShowNodeInfo = ShowInfo;
            _UseMeShowNode = useMeShowNode;
            // Starts empty; the factory then adds one null entry per sub-flow alias.
            SubFlow = new Dictionary<string, IAssemble>();
        }

        public UInt16 StepBack
        {
            get { return _StepBack; }
        }

        public UInt16 StepNext
        {
            get { return _StepNext; }
        }

        public IStepNodeBase StepNode
        {
            get { return _StepNode; }
        }

        public UInt16 CurStep
        {
            get { return _CurStep; }
        }

        public FlowShowNode ShowNodeInfo
        {
            get
            {
                // A parent node set by AssmebleFactory.GetInstance overrides the node given to the
                // constructor; setting it back to null restores the node's own.
                if (PerentShowNodeInfo != null) _ShowNodeInfo = PerentShowNodeInfo;
                else _ShowNodeInfo = SelfShowNodeInfo;
                return _ShowNodeInfo;
            }
            private set
            {
                _ShowNodeInfo = value;
            }
        }

        internal FlowShowNode SelfShowNodeInfo
        {
            get
            {
                return _SelfShowNodeInfo;
            }
            set
            {
                _SelfShowNodeInfo = value;
            }
        }

        internal FlowShowNode PerentShowNodeInfo
        {
            get
            {
                return _PerentShowNodeInfo;
            }
            set
            {
                _PerentShowNodeInfo = value;
            }
        }

        public bool UseMeShowNode
        {
            get
            {
                return _UseMeShowNode;
            }
        }

        /// <summary>
        /// Shallow copy: the step object and both condition-skip lists are shared with the
        /// original, while SubFlow gets its own dictionary holding the same entries.
        /// </summary>
        public FlowAssembleNode Clone()
        {
            FlowAssembleNode newone = (FlowAssembleNode)this.MemberwiseClone();
            newone.SubFlow = new Dictionary<string, IAssemble>(this.SubFlow);
            newone._StepNode = this._StepNode;
            // Clone is called on whichever show node the getter resolves, so either a parent or an
            // own show node must be set.
            newone._ShowNodeInfo = this.ShowNodeInfo.Clone();
            return newone;
        }

        public List<ConditionSkipInfo> NextConditionSkip
        {
            get { return _NextConditionSkip; }
        }

        public List<ConditionSkipInfo> BackConditionSkip
        {
            get { return _BackConditionSkip; }
        }
    }
}
