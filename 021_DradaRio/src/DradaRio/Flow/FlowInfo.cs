/*
 * Holds one configured workflow: its name, whether it is the main flow, its ordered list of steps,
 * and a string dictionary for business initialisation. StepInfo and FlowBusinessDic create empty
 * collections on first read, so readers never see null, even after a setter has assigned null.
 */
using System.Collections.Generic;

namespace DradaRio.Flow
{
    /// <summary>
    /// 流程对象信息
    /// </summary>
    public class FlowInfo
    {
        /// <summary>
        /// Static, so one count is shared by every FlowInfo.
        /// </summary>
        public static int CheckTimeCount;
        private string _flowName;
        private bool _IsMainFlow;
        private List<FlowStepInfo> _lstFlowStep;
        private Dictionary<string, string> _flowBusinessDic;

        public string FlowName
        {
            get { return _flowName; }
            set { _flowName = value; }
        }
        public bool IsMainFlow
        {
            get
            {
                return _IsMainFlow;
            }
            set
            {
                _IsMainFlow = value;
            }
        }
        public List<FlowStepInfo> StepInfo
        {
            get
            {
                // Lazily created, so a read after assigning null returns a new empty list.
                if (_lstFlowStep == null)
                {
                    _lstFlowStep = new List<FlowStepInfo>();
                }
                return _lstFlowStep;
            }
            set
            {
                _lstFlowStep = value;
            }
        }
        public string FlowAssembleClass { get; set; }

        public string FlowAssembleFilePath { get; set; }

        /// <summary>
        /// 为执行业务进行初始化而设计的字典
        /// </summary>
        public Dictionary<string, string> FlowBusinessDic
        {
            get
            {
                if (_flowBusinessDic == null)
                {
                    _flowBusinessDic = new Dictionary<string, string>();
                }
                return _flowBusinessDic;
            }
            set
            {
                _flowBusinessDic = value;
            }
        }
    }
}
