/*
 * Holds the display data for one flow step: its flow and step names, step number, timeouts,
 * progress-state map and child nodes.
 */
using System.Collections.Generic;

namespace DradaRio.Flow
{
    /// <summary>
    /// 显示节点在FlowInfoDmn里将一定和FlowInfo中的步骤保持一致，作为一个两个字典的KEY
    /// </summary>
    public class FlowShowNode
    {
        private ushort _dormancyTimeOut;
        private ushort _TimeOut;
        public List<FlowShowNode> SubShowNodeInfo;    
        private string _FlowStepName;
        private ushort _StepNumber;
        /// <summary>
        /// Null until assigned, since nothing in this class creates it.
        /// </summary>
        public Dictionary<int, string> StateDic { get; set; }//存储四个进度节点的状态信息
        private string _FlowName;
        public FlowShowNode()
        {
            SubShowNodeInfo = new List<FlowShowNode>();
        }
        public ushort DormancyTimeOut
        {
            get
            {
                return _dormancyTimeOut;
            }
            set
            {
                _dormancyTimeOut = value;
            }
        }
        public ushort TimeOut
        {
            get
            {
                return _TimeOut;
            }
            set
            {
                _TimeOut = value;
            }
        }

        public string FlowStepName
        {
            get
            {
                return _FlowStepName;
            }
            set
            {
                _FlowStepName = value;
            }
        }
        public ushort StepNumber
        {
            get
            {
                return _StepNumber;
            }
            set
            {
                _StepNumber = value;
            }
        }
        public string FlowName
        {
            get
            {
                return _FlowName;
            }
            set
            {
                _FlowName = value;
            }
        }
        /// <summary>
        /// Clone copies every field, then gives the copy its own SubShowNodeInfo list holding the
        /// same child objects. Adding or removing children on one side leaves the other alone, but
        /// a change made inside a child shows in both. StateDic is not copied, so the original and
        /// the clone share one dictionary.
        /// </summary>
        public FlowShowNode Clone()
        {
           FlowShowNode cloneNode=  (FlowShowNode)this.MemberwiseClone(); //浅表复制新创建一个新的对象  
             cloneNode.SubShowNodeInfo =new List<FlowShowNode>(this.SubShowNodeInfo) ;   // 深度复制是创建一个新的子对象添加到新对象中 
            return cloneNode;//返回复制后的新对象  
        }
    }
}
