/*
 * Describes one workflow step: its own number, the numbers to move to on next and on back,
 * timeouts, attributes, progress-bar entries, child flows and an optional attached flow. The two
 * ConditionSkipInfo lists can redirect navigation by pairing a result key with a target step
 * number, and IStepNodeValue holds the step's result. The skip lists are created in the
 * constructor and have no setter, so callers fill them in place. The other collections are created
 * on first read.
 */
using System.Collections.Generic;

namespace DradaRio.Flow
{
    /// <summary>
    /// 流程步骤信息
    /// </summary>
    public class FlowStepInfo
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _DLLFileName = "";
        private ushort _NextNumber;//当前步骤处理中下一步骤
        private ushort _BackNumber;//当前步骤处理中返回步骤
        private ushort _CurNumber;//当前步骤的顺序号
        private string _StepName;//步骤名称
        private List<FlowStepAttrInfo> _AttrValue;//步骤的属性集合
        private ushort _TimeOut;//步骤过期的处理时间,在显示面板时需要该属性
        private ushort _dormancyTimeOut;//该流程休眠的时间
        private string _IStepNodeValue;//步骤返回的结果
        private ushort _ShowStepNumber;//拷贝的下一个步骤
        private List<StepBarInfo> _lstStepBarInfo; //步骤进度信息
        private Dictionary<string, FlowInfo> _SubFlowInfo;//子流程集合    
        private FlowInfo _attachFlow;//附属流程
        private bool _UseMeShowNode;//是否采用本身显示节点
        private List<ConditionSkipInfo> _NextContionSkip;
        private List<ConditionSkipInfo> _BackConditionSkip;
        public string AssembleName { get; set; }//组装流程类中添加的步骤对象类名
        /// <summary>
        /// There is no setter: the list is created once per instance and callers add entries to it.
        /// </summary>
        public List<ConditionSkipInfo> NextContionSkip//跳转的时候满足的条件
        {
            get
            {
                return _NextContionSkip;
            }
        }
        public List<ConditionSkipInfo> BackConditionSkip //跳转的时候满足的条件
        {
            get
            {
                return _BackConditionSkip;
            }
        }
        public FlowStepInfo()
        {
            _NextContionSkip = new List<ConditionSkipInfo>();
            _BackConditionSkip = new List<ConditionSkipInfo>();
        }
        /// <summary>
        /// All step numbers are ushort, so they range from 0 to 65535.
        /// </summary>
        public ushort NextNumber
        {
            get
            {
                return _NextNumber;
            }
            set
            {
                _NextNumber = value;
            }
        }
        public ushort BackNumber
        {
            get
            {
                return _BackNumber;
            }
            set
            {
                _BackNumber = value;
            }
        }
        /// <summary>
        /// CurNumber is 0 until set, but setting 0 throws, so numbering starts at 1. For example,
        /// setting 1, 2 or 3 works and setting 0 fails.
        /// </summary>
        public ushort CurNumber
        {
            get
            {
                return _CurNumber;
            }
            set
            {
                if (value == 0)
                {
                    throw new System.Exception("流程步骤顺序号不能够为0");
                }
                _CurNumber = value;
            }
        }
        public string StepName
        {
            get
            {
                return _StepName;
            }
            set
            {
                _StepName = value;
            }
        }
        /// <summary>
        /// Lazily created, so a read after assigning null returns a new empty list, not null.
        /// </summary>
        public List<FlowStepAttrInfo> AttrValue
        {
            get
            {
                if (_AttrValue == null)
                {
                    _AttrValue = new List<FlowStepAttrInfo>();
                }
                return _AttrValue;
            }
            set
            {
                _AttrValue = value;
            }
        }
        /// <summary>
        /// Both timeouts are ushort, so they range from 0 to 65535.
        /// </summary>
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
        public string DLLFileName
        {
            get
            {
                return _DLLFileName;
            }
            set
            {
                _DLLFileName = value;
            }
        }
        public string IStepNodeValue
        {
            get
            {
                return _IStepNodeValue;
            }
            set
            {
                _IStepNodeValue = value;
            }
        }
        public ushort ShowStepNumber
        {
            get
            {
                return _ShowStepNumber;
            }
            set
            {
                _ShowStepNumber = value;
            }
        }
        /// <summary>
        /// 用于显示进度条的相关信息
        /// </summary>
        public List<StepBarInfo> LstStepBarInfo
        {
            get
            {
                if (_lstStepBarInfo == null)
                {
                    _lstStepBarInfo = new List<StepBarInfo>();
                }
                return _lstStepBarInfo;
            }
            set
            {
                _lstStepBarInfo = value;
            }
        }
        /// <summary>
        /// Keyed by string. An empty dictionary is created on first read.
        /// </summary>
        public Dictionary<string, FlowInfo> SubFlowInfo
        {
            get
            {
                if (_SubFlowInfo == null)
                {
                    _SubFlowInfo = new Dictionary<string, FlowInfo>();
                }
                return _SubFlowInfo;
            }
            set
            {
                _SubFlowInfo = value;
            }
        }
        /// <summary>
        /// 附属流程Flow
        /// </summary>
        public FlowInfo AttachFlow
        {
            // Not created lazily, so this returns null until a flow is assigned.
            get
            {
                return _attachFlow;
            }
            set
            {
                _attachFlow = value;
            }
        }
        /// <summary>
        /// 使用自身显示节点,附属流程的UseMeShowNode为true时表示，该附属流程继续使用外部的流名称
        /// </summary>
        public bool UseMeShowNode
        {
            get
            {
                return _UseMeShowNode;
            }
            set
            {
                _UseMeShowNode = value;
            }
        }
    }

}
