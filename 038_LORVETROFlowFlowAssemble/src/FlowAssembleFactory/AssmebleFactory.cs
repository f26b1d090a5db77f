/*
 * Builds flow assemblies from XML files and caches them by flow name. GetInstance looks in the
 * FlowAssembleCatch cache first. On a miss, ReflectCreateAssemble parses <base
 * dir>FlowAssemble\<name>.xml into a FlowInfo, loading sub-flow and attach-flow files recursively
 * and splicing attached steps into the step list. It then instantiates the assembly class and each
 * step class by reflection, pushes property values from the file into the step objects and wraps
 * every step in a FlowAssembleNode. Both helper classes are lazily created singletons, and a
 * cached assembly is shared by all callers asking for that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

using LORVETRO.Flow.FlowAssemble.FlowNode;
using DradaRio.Flow;
using SyreTia.Reflex;
using SyreTia.Log;
using SyreTia.Utility;
using System.Xml.Linq;
using LORVETRO.Flow.FlowAssemble.AssembleFlow;
using VTM.Flow.StepInterface;

namespace LORVETRO.Flow.FlowAssemble.FlowAssembleFactory
{
    public class AssmebleFactory
    {
        /// <summary>
        /// The cache is keyed by the exact flow name string, so every later caller with that name
        /// receives this same instance.
        /// </summary>
        public static IAssemble GetInstance(string flowName)
        {
            var result = FlowAssembleCatch.Instance.Get(flowName);
            if (result == null)
            {
                // Building never returns null, because a default assembly is substituted; parse
                // failures surface as exceptions instead, so nothing is cached for a flow that
                // fails to build.
                result = ReflectCreateAssemble.Instance.CreateAssemble(flowName);
                FlowAssembleCatch.Instance.Add(flowName, result);
            }
            return result;
        }

        /// <summary>
        /// Because the cached instance is shared, reassigning PerentShowNodeInfo changes the
        /// display node for every holder of this assembly. The most recent caller's showInfo wins,
        /// and passing null makes each node fall back to its own show node.
        /// </summary>
        public static IAssemble GetInstance(string flowName, FlowShowNode showInfo)
        {
            IAssemble result = FlowAssembleCatch.Instance.Get(flowName);            
            if (result == null)
            {
                result = ReflectCreateAssemble.Instance.CreateAssemble(flowName);
                FlowAssembleCatch.Instance.Add(flowName, result);
            }
            foreach (FlowAssembleNode node in result.FlowsTable)
            {
                node.PerentShowNodeInfo = showInfo;
            }
            return result;
            
        }
    }

    /// <summary>
    /// Process-wide map from flow name to built assembly; Add keeps the first instance stored for a
    /// name and ignores later ones.
    /// </summary>
    class FlowAssembleCatch
    {
        private static FlowAssembleCatch _Instance = null;
        private static object SyncRoot = new Object();

        public static FlowAssembleCatch Instance
        {
            get
            {
                // The lock alone makes creation happen once; CompareExchange then stores the new
                // object only while the field is still null.
                lock (SyncRoot)
                {
                    if (_Instance == null)
                        System.Threading.Interlocked.CompareExchange(ref _Instance, new FlowAssembleCatch(), null);
                }
                return _Instance;
            }
            
        }

        Dictionary<string, IAssemble> _DicAssemble = new Dictionary<string, IAssemble>();

        public  void Add(string AssebleName, IAssemble iAsseble)
        {
            if (!_DicAssemble.ContainsKey(AssebleName))
            {
                _DicAssemble.Add(AssebleName, iAsseble);
            }
        }

        public IAssemble Get(string AssbleName)
        {
            if (!_DicAssemble.ContainsKey(AssbleName))
            {
                return null;
            }
            IAssemble asse = _DicAssemble[AssbleName];
            // A null entry is dropped and null returned, so GetInstance treats it as a miss and
            // rebuilds the flow.
            if (asse == null)
            {
                _DicAssemble.Remove(AssbleName);
            }
            return asse;
        }

        /// <summary>
        /// The foreach casts every value to AssembleBase, so a cached IAssemble of another type
        /// makes this throw InvalidCastException.
        /// </summary>
        public void Clear()
        {
            foreach (AssembleBase asBase in _DicAssemble.Values)
            {
                if (asBase != null)
                {
                    Clear(asBase);
                }
            }
            _DicAssemble.Clear();
        }

        /// <summary>
        /// Depth-first teardown: each node's sub-flow assemblies are cleared before that node's
        /// SubFlow is emptied and set to null, then the table itself is emptied and nulled.
        /// </summary>
        private void Clear(AssembleBase o)
        {
            if (o.FlowsTable != null)
            {
                foreach (FlowAssembleNode flowNode in o.FlowsTable)
                {
                    if (flowNode.SubFlow != null)
                    {
                        foreach (var subFlow in flowNode.SubFlow.Values)
                        {
                            if (subFlow != null)
                            {
                                Clear((AssembleBase)subFlow);
                            }
                        }

                        flowNode.SubFlow.Clear();
                        flowNode.SubFlow = null;
                    }
                }
                o.FlowsTable.Clear();
            }
            o.FlowsTable = null;
        }
    }

    /// <summary>
    /// Parses flow XML into FlowInfo objects and turns them into assemblies; it keeps no state
    /// besides the singleton.
    /// </summary>
    class ReflectCreateAssemble
    {
        private static ReflectCreateAssemble _Instance = null;
        private static object SyncRoot = new Object();

        public static ReflectCreateAssemble Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (_Instance == null)
                        System.Threading.Interlocked.CompareExchange(ref _Instance, new ReflectCreateAssemble(), null);
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Errors are logged at debug level and rethrown. No shared show node is passed, so each
        /// step builds its own show node from the file.
        /// </summary>
        public IAssemble CreateAssemble(string flowName)
        {
            try
            {
                FlowInfo info = ParseXmlToFlowInfo(flowName.ToString());
                return CreateAssemble(null, info);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(" CreateAssemble error :", ex, PelveNoTypeEnum.DEBUG);
                throw ex;
            }
        }

        /// <summary>
        /// Passing a show node makes every step node share that one object instead of building one
        /// per step.
        /// </summary>
        public IAssemble CreateAssemble(string flowName, FlowShowNode showNode)
        {
            //根据业务流程名称查找相应的配置文件地址，并加载。
            FlowInfo info = ParseXmlToFlowInfo(flowName.ToString());

            //创建流程对象
            return CreateAssemble(showNode, info);
        }

        public IAssemble CreateAssemble(FlowShowNode showNode, FlowInfo flowInfo)
        {
            if (flowInfo == null) { PelveNo.Instance.WriteLog(@"创建流程失败,加载的XML文件返回为Null", PelveNoTypeEnum.DEBUG); }

            // Never null: an empty class name, a failed reflection call or a type that is not
            // IAssemble falls back to the default FlowAssemble.
            IAssemble result = CreateAssemble(flowInfo.FlowAssembleClass, flowInfo.FlowAssembleFilePath, showNode);

            if (result.FlowsTable == null)
            {
                result.FlowsTable = new List<FlowAssembleNode>();
            }

            // Keys already present on the assembly keep their value; only keys it lacks are copied
            // from the file.
            foreach (String key in flowInfo.FlowBusinessDic.Keys)
            {
                if (!result.FlowConstBusinessDic.ContainsKey(key))
                {
                    result.FlowConstBusinessDic.Add(key, flowInfo.FlowBusinessDic[key]);
                }
            }

            //逐个创建步骤类
            foreach (FlowStepInfo step in flowInfo.StepInfo)
            {
                // FlowsTable ends up in XML step order followed by steps appended from attach
                // flows, not in CurNumber order.
                FlowAssembleNode node = CreateAssebleNode(step, flowInfo.FlowName, showNode, flowInfo.IsMainFlow);
                result.FlowsTable.Add(node);
            }
            // SetFlowInfo runs last, so AssembleName cannot be read while the nodes are being
            // built.
            result.SetFlowInfo(flowInfo);
            return result;
        }

        private FlowAssembleNode CreateAssebleNode(FlowStepInfo step, string FlowName, FlowShowNode showNode, bool isMain)
        {
            //创建步骤实例
            IStepNodeBase iStepNode = null;
            // Both branches reach InstanceFactory.CreateInstance; with no DLL name the file name
            // passed is an empty string.
            if (String.IsNullOrEmpty(step.DLLFileName))
            {
                iStepNode = CreateObject<IStepNodeBase>(step.IStepNodeValue);
            }
            else
            {
                iStepNode = CreateObject<IStepNodeBase>(step.IStepNodeValue, step.DLLFileName);
            }

            // A step whose class could not be created arrives here as null and receives no
            // attributes, but the node is still added with a null StepNode.
            SetAttrValue(iStepNode, step.AttrValue);

            //创建显示信息
            FlowShowNode shownode = showNode;
            if (shownode == null)
            {
                // A per-step show node is built from the file only when no shared one was
                // supplied.
                shownode = CreateFlowShowNode(step, FlowName);
            }
            //创建组装节点
            FlowAssembleNode node = new FlowAssembleNode(step.BackNumber, step.NextNumber, step.CurNumber, step.UseMeShowNode, iStepNode, shownode);

            // Only the aliases are recorded, each with a null assembly; the parsed sub-flow
            // FlowInfo is not turned into an assembly here.
            foreach (String asKey in step.SubFlowInfo.Keys)
            {
                node.SubFlow.Add(asKey, null);
            }
            node.BackConditionSkip.AddRange(step.BackConditionSkip);
            node.NextConditionSkip.AddRange(step.NextContionSkip);
            return node;
        }

        

        private FlowShowNode CreateFlowShowNode(FlowStepInfo step, string FlowName)
        {
            FlowShowNode result = new FlowShowNode();
            result.FlowName = FlowName;
            result.FlowStepName = step.StepName;
            result.StepNumber = step.ShowStepNumber;
            result.TimeOut = step.TimeOut;
            result.DormancyTimeOut = step.DormancyTimeOut;

            #region 构建显示用的子节点
            List<FlowShowNode> lstShowNode = new List<FlowShowNode>();
            foreach (StepBarInfo st in step.LstStepBarInfo)
            {
                FlowShowNode stepNode = new FlowShowNode();
                stepNode.FlowName = FlowName;
                stepNode.StepNumber = (ushort)st.Index;
                stepNode.FlowStepName = st.BarName;
                stepNode.StateDic = st.stateDic;
                lstShowNode.Add(stepNode);
            }
            #endregion

            result.SubShowNodeInfo = lstShowNode;
            return result;
        }

        private T CreateObject<T>(string className)
        {
            return CreateObject<T>(className, "");
        }

        /// <summary>
        /// Creation errors are logged with the class name and swallowed, so callers get default(T),
        /// which is null for object and interface types.
        /// </summary>
        private T CreateObject<T>(string className, string FileName)
        {
            T result = default(T);

            try
            {
                //动态加载步骤类
                result = (T)InstanceFactory.Instance.CreateInstance(className, FileName, false);
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog(String.Format("创建对象失败,className:{0}，异常：{1}", className, e.Message), PelveNoTypeEnum.DEBUG);
            }
            return result;
        }

        private void SetAttrValue(object o, List<FlowStepAttrInfo> attr)
        {
            if (attr != null && o != null && attr.Count > 0)
            {
                foreach (FlowStepAttrInfo item in attr)
                {
                    SetAttrValue(o, item);
                }
            }
        }

        /// <summary>
        /// The lookup covers public, non-public, instance and static properties; an attribute
        /// naming no property is ignored.
        /// </summary>
        private void SetAttrValue(object o, FlowStepAttrInfo attr)
        {
            PropertyInfo p = o.GetType().GetProperty(attr.AtrrName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic);
            if (null != p)
            {
                // For a non-generic property, an EntityValue creates an object whose class name is
                // the attribute text. Anything else goes through Convert.ChangeType, so "5" on an
                // int property becomes 5.
                if (!p.PropertyType.IsGenericType)    //不是Nullable<T>泛型
                {
                    if (attr.ValueType == FlowStepAttrInfoTypeEnum.EntityValue)
                    {
                        object item = CreateObject<object>(attr.Value.ToString());
                        p.SetValue(o, item, null);
                    }
                    else
                    {
                        p.SetValue(o, Convert.ChangeType(attr.Value, p.PropertyType), null);
                    }

                }
                else //是Nullable<T>泛型
                {
                    // Only Nullable<T> is handled, converting to T, so "30" on an int? property
                    // sets 30; other generic property types are left unchanged.
                    if (p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        p.SetValue(o, Convert.ChangeType(attr.Value, Nullable.GetUnderlyingType(p.PropertyType)), null);
                    }
                }
            }
        }

        /// <summary>
        /// 组装xml为flowinfo的方法
        /// </summary>
        /// <param name="FlowXmlPath"></param>
        /// <returns></returns>
        private FlowInfo ParseXmlToFlowInfo(string FlowXmlPath)
        {

            // A name such as Sub\A resolves to <base dir>FlowAssemble\Sub\A.xml; sub-flow and
            // attach-flow FilePath values go through this same mapping.
            FlowXmlPath = AppDirectory.GetBaseDir(true) + "FlowAssemble\\" + FlowXmlPath + ".xml";

            if (!System.IO.File.Exists(FlowXmlPath))
            {
                PelveNo.Instance.WriteLog("流程组装文件:" + FlowXmlPath + "不存在,请确认后重试", PelveNoTypeEnum.DEBUG);
                throw new Exception(@"流程组装文件:" + FlowXmlPath + "不存在,请确认后重试");
            }

            // DTDs are skipped and no resolver is set, so external entities and references are not
            // fetched; whitespace-only text is dropped.
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreWhitespace = true };

            XElement flowXmlDocument;
            using (XmlReader reader = XmlReader.Create(FlowXmlPath, readerSettings))
            {
                // Only the first FlowInfo element under the root is read.
                flowXmlDocument = XDocument.Load(reader).Root.Element("FlowInfo");
            }

            if (flowXmlDocument == null)
            {
                PelveNo.Instance.WriteLog(String.Format("流程文件{0}中找不到FlowInfo节点,请重新配置", FlowXmlPath), PelveNoTypeEnum.DEBUG);
                throw new Exception(@"流程文件中找不到FlowInfo节点,请重新配置");
            }

            FlowInfo result = new FlowInfo();

            // StepInfo and FlowBusinessDic are assigned from the dedicated parsers after
            // InstanceAnalyze runs, replacing whatever it placed in them.
            InstanceAnalyze.Instance.SetXmlInstance(flowXmlDocument, result);
            result.StepInfo = ParseXmlStepInfo(flowXmlDocument);
            result.FlowBusinessDic = ParseXmlBusinessDic(flowXmlDocument.Element("FlowBusinessDic"));

            // Attach-flow business entries are merged in only for keys this file lacks, so the
            // parent's values win.
            foreach (FlowStepInfo item in result.StepInfo)
            {
                if (item.AttachFlow != null)
                {
                    foreach (var bus in item.AttachFlow.FlowBusinessDic)
                    {
                        if (!result.FlowBusinessDic.ContainsKey(bus.Key))
                        {
                            result.FlowBusinessDic.Add(bus.Key, bus.Value);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an empty dictionary when the element is absent. Keys and values are trimmed, a
        /// repeated Key keeps the last Item's value, and an Item without Key or Value throws
        /// NullReferenceException.
        /// </summary>
        private Dictionary<string, string> ParseXmlBusinessDic(XElement node)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            if (node == null)
            {
                return result;
            }

            foreach (XElement item in node.Elements("Item"))
            {
                string key = item.Attribute("Key").Value.Trim();
                string value = item.Attribute("Value").Value.Trim();
                if (result.ContainsKey(key))
                {
                    result[key] = value;
                }
                else
                {
                    result.Add(key, value);
                }
            }
            return result;
        }

        /// <summary>
        /// 创建流程对象
        /// </summary>
        /// <param name="className">流程对象名称</param>
        /// <param name="filePath">流程文件路径</param>
        /// <returns></returns>
        private IAssemble CreateAssemble(string className, string filePath, FlowShowNode node)
        {
            IAssemble result = null;
            if (!string.IsNullOrEmpty(className))
            {
                try
                {
                    result = InstanceFactory.Instance.CreateInstance(className, filePath, false) as IAssemble;
                }
                catch (Exception e)
                {
                    PelveNo.Instance.WriteLog(String.Format("创建流程失败,className:{0},异常：{1}", className, e.Message), PelveNoTypeEnum.DEBUG);
                }
            }
            return result == null ? new FlowAssemble.AssembleFlow.FlowAssemble(node) : result;
        }

        /// <summary>
        /// Any exception while parsing a step is written to the console and rethrown, so one bad
        /// step aborts the whole file.
        /// </summary>
        private List<FlowStepInfo> ParseXmlStepInfo(XElement node)
        {
            List<FlowStepInfo> result = new List<FlowStepInfo>();

            foreach (XElement item in node.Elements("StepInfo"))
            {
                try
                {
                    FlowStepInfo info = new FlowStepInfo();
                    //设置布署在配置文件中的属性值
                    InstanceAnalyze.Instance.SetXmlInstance(item, info);

                    // Null when the step has no FlowStepAttrInfo element, which SetAttrValue later
                    // skips.
                    info.AttrValue = ParseXmlAttrInfo(item);


                    //解析显示步骤节点
                    IEnumerable<XElement> barNodes = item.Elements("StepBarInfo");
                    if (barNodes != null)
                    {
                        foreach (XElement barItem in barNodes)
                        {
                            XAttribute barNameAttr = barItem.Attribute("StepName");
                            XAttribute barNumerAttr = barItem.Attribute("CurNumber");
                            UInt16 number = 0;
                            // Bars lacking StepName or CurNumber, or whose CurNumber is not a
                            // UInt16 (0 to 65535), are skipped silently. A bar Item's Index goes
                            // through Int32.Parse, which throws on bad text.
                            if (barNameAttr != null && barNumerAttr != null && UInt16.TryParse(barNumerAttr.Value, out number))
                            {
                                StepBarInfo sbinfo = new StepBarInfo { BarName = barNameAttr.Value, Index = number };

                                //解析barInfo的对照字典
                                foreach (XElement barItem_dic in barItem.Elements("Item"))
                                {
                                    int key = Int32.Parse(barItem_dic.Attribute("Index").Value);
                                    string lib = barItem_dic.Attribute("Value").Value;
                                    sbinfo.stateDic.Add(key, lib);
                                }

                                info.LstStepBarInfo.Add(sbinfo);
                            }
                        }
                    }

                    //找子流程
                    var subNode = item.Elements("SubFlow");
                    if (subNode != null)
                    {
                        foreach (var itemSub in subNode)
                        {

                            XAttribute fieldAttr = itemSub.Attribute("FilePath");
                            XAttribute aliasAttr = itemSub.Attribute("AliasName");
                            if (fieldAttr != null && !String.IsNullOrEmpty(fieldAttr.Value))
                            {
                                // Sub-flow files are parsed recursively, with their own sub-flows
                                // and attach flows; only the FlowInfo is stored, under the
                                // AliasName.
                                var subFlow = ParseXmlToFlowInfo(fieldAttr.Value);
                                if (subFlow != null)
                                {
                                    info.SubFlowInfo.Add(aliasAttr.Value, subFlow);
                                }
                            }

                        }
                    }
                    //找AttachFlow
                    var AttachFlowNode = item.Element("AttachFlow");
                    if (AttachFlowNode != null)
                    {
                        XAttribute fieldAttr = AttachFlowNode.Attribute("FilePath");
                        if (fieldAttr != null && !String.IsNullOrEmpty(fieldAttr.Value))
                        {
                            // The attach flow is fully parsed, and its own attach flows combined,
                            // before this file's steps are combined, so nested attach flows arrive
                            // already flattened.
                            var AttachFlow = ParseXmlToFlowInfo(fieldAttr.Value);
                            if (AttachFlowNode != null)
                            {
                                info.AttachFlow = AttachFlow;
                            }
                        }
                    }

                    #region 找跳转节点
                    IEnumerable<XElement> nextSkip = item.Elements("SwitchNextNumber");
                    if (nextSkip != null)
                    {
                        // Each child element becomes one skip entry. A missing NextNumber becomes
                        // "-1", which fails UInt16.TryParse and leaves the target 0, as does any
                        // non-numeric or out-of-range text. A missing ConditionKey becomes an
                        // empty string.
                        foreach (var itemSub in nextSkip.Elements())
                        {
                            string conditionKey = itemSub.Attribute("ConditionKey")?.Value ?? "";
                            string step = itemSub.Attribute("NextNumber")?.Value;
                            if (step == null) step = "-1";
                            UInt16 b = 0;
                            UInt16.TryParse(step, out b);
                            info.NextContionSkip.Add(new ConditionSkipInfo { ConditionKey = conditionKey, SkipStepNodeNumber = b });
                        }
                    }
                    IEnumerable<XElement> backSkip = item.Elements("SwitchBackNumber");
                    if (backSkip != null)
                    {
                        // Same rules as the next-skip entries, reading BackNumber instead.
                        foreach (var itemSub in backSkip.Elements())
                        {
                            string conditionKey = itemSub.Attribute("ConditionKey")?.Value ?? "";
                            string step = itemSub.Attribute("BackNumber")?.Value;
                            if (step == null) step = "-1";
                            UInt16 b = 0;
                            UInt16.TryParse(step, out b);
                            info.BackConditionSkip.Add(new ConditionSkipInfo { ConditionKey = conditionKey, SkipStepNodeNumber = b });
                        }
                    }

                    #endregion

                    var assembleNode = item.Element("AssembleName");
                    if (assembleNode != null)
                    {
                        info.AssembleName = assembleNode.Value;
                    }

                    result.Add(info);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    throw;
                }
            }

            // Combining runs only after all of this file's steps are read, since it needs the
            // largest step number among them.
            CombineAttachFlowNodes(result);

            return result;
        }

        /// <summary>
        /// 合并流程
        /// </summary>
        /// <param name="lstStepInfo"></param>
        private void CombineAttachFlowNodes(List<FlowStepInfo> lstStepInfo)
        {
            // Steps of every attach flow are renumbered past the current largest number and
            // collected here, then appended to the parent list at the end, so the parent's own
            // steps keep their numbers.
            List<FlowStepInfo> attachFlowStepInfoList = new List<FlowStepInfo>();

            //取出父流程节点的最大值
            UInt16 maxNumber = lstStepInfo.Max(x => x.CurNumber);

            //遍历流程节点，找到流程中的合并流程节点
            for (int i = 0; i < lstStepInfo.Count; i++)
            {
                FlowStepInfo item = lstStepInfo[i];
                if (item.AttachFlow != null)
                {
                    //父节点下附加流程中编号最小的节点
                    UInt16 attachNodeMin = (UInt16)(item.AttachFlow.StepInfo.Min(x => x.CurNumber) + maxNumber);

                    //父节点下附加流程中编号最大的节点
                    UInt16 attachNodeMax = (UInt16)(item.AttachFlow.StepInfo.Max(x => x.CurNumber) + maxNumber);

                    //记住当前合并节点的NextNumber
                    UInt16 paraNextNumber = item.NextNumber;

                    //在被合并的流程步骤中处理相应的数值
                    foreach (var childitem in item.AttachFlow.StepInfo)
                    {
                        //变更子节点的实际编号.
                        childitem.CurNumber = (UInt16)(maxNumber + childitem.CurNumber);
                        // Min and max are compared after renumbering, so both sides use shifted
                        // values; with a single attached step it equals both, and only this first
                        // branch runs.
                        if (childitem.CurNumber == attachNodeMin)  //合并的流程的最小值
                        {
                            childitem.BackNumber = item.CurNumber;
                            // Links inside the attached flow are shifted by maxNumber, while a 0
                            // link is turned by AddNumber into the parent step's number.
                            childitem.NextNumber = AddNumber(childitem.NextNumber, maxNumber, item.CurNumber);
                            foreach (var itemNext in childitem.NextContionSkip)
                            {
                                itemNext.SkipStepNodeNumber = AddNumber(itemNext.SkipStepNodeNumber, maxNumber, item.CurNumber);
                            }

                            //父节点的NextNumber调整为附加流程中编号最小的节点
                            item.NextNumber = childitem.CurNumber;
                        }
                        else if (childitem.CurNumber == attachNodeMax)
                        {
                            childitem.BackNumber = AddNumber(childitem.BackNumber, maxNumber, item.CurNumber);
                            foreach (var itemNext in childitem.BackConditionSkip)
                            {
                                itemNext.SkipStepNodeNumber = AddNumber(itemNext.SkipStepNodeNumber, maxNumber, item.CurNumber);
                            }
                            // The last attached step is wired to the parent's original next step,
                            // whose BackNumber now points back at it. If no step has that number,
                            // the last step keeps the NextNumber read from its own file.
                            IEnumerable<FlowStepInfo> oldInfo = lstStepInfo.Where(item1 => item1.CurNumber == paraNextNumber);
                            if (oldInfo.Count() > 0)
                            {
                                FlowStepInfo nextDefineInfo = oldInfo.FirstOrDefault();
                                nextDefineInfo.BackNumber = childitem.CurNumber;
                                childitem.NextNumber = nextDefineInfo.CurNumber;
                            }
                        }
                        else
                        {
                            childitem.NextNumber = AddNumber(childitem.NextNumber, maxNumber, item.CurNumber);
                            childitem.BackNumber = AddNumber(childitem.BackNumber, maxNumber, item.CurNumber);
                            foreach (var itemNext in childitem.NextContionSkip)
                            {
                                itemNext.SkipStepNodeNumber = AddNumber(itemNext.SkipStepNodeNumber, maxNumber, item.CurNumber);
                            }
                            foreach (var itemNext in childitem.BackConditionSkip)
                            {
                                itemNext.SkipStepNodeNumber = AddNumber(itemNext.SkipStepNodeNumber, maxNumber, item.CurNumber);
                            }
                        }
                        attachFlowStepInfoList.Add(childitem);
                    }
                    if (attachFlowStepInfoList.Count() > 0)
                    {
                        #region 更新maxNumber为最新子流程的最大值，
                        // The list holds every attached step so far, so a second attach flow is
                        // numbered after the first one's steps.
                        maxNumber = attachFlowStepInfoList.Max(x => x.CurNumber);
                        #endregion
                    }
                }
            }

            if (attachFlowStepInfoList.Count() > 0)
            {
                lstStepInfo.AddRange(attachFlowStepInfoList);
            }
        }

        /// <summary>
        /// Zero means no link and is replaced by defaultNum instead of being shifted: src 0, addNum
        /// 3, default 2 gives 2, while src 2 gives 5. The UInt16 cast wraps sums above 65535.
        /// </summary>
        private UInt16 AddNumber(UInt16 src, UInt16 addNum, UInt16 defaultNum)
        {
            if (src == 0) return defaultNum;
            return (UInt16)(src + addNum);
        }

        /// <summary>
        /// 解析xml中的FlowStepAttrInfo
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private List<FlowStepAttrInfo> ParseXmlAttrInfo(XElement node)
        {
            // Stays null when there is no FlowStepAttrInfo element. Items without a non-empty
            // AttrName are dropped, and a missing Value leaves Value and ValueType at their
            // defaults.
            List<FlowStepAttrInfo> result = null;

            XElement attribute = node.Element("FlowStepAttrInfo");

            if (attribute != null)
            {
                IEnumerable<XElement> itemNode = attribute.Elements("Item");
                if (itemNode != null)
                {
                    result = new List<FlowStepAttrInfo>();
                    foreach (XElement item in itemNode)
                    {
                        FlowStepAttrInfo info = new FlowStepAttrInfo();
                        XAttribute attrName = item.Attribute("AttrName");
                        if (attrName != null && !String.IsNullOrEmpty(attrName.Value))
                        {
                            info.AtrrName = attrName.Value;

                            XAttribute attrValue = item.Attribute("Value");
                            if (attrValue != null)
                            {
                                info.Value = attrValue.Value;
                                XAttribute valueType = item.Attribute("Type");
                                if (valueType != null)
                                {
                                    // Enum.Parse throws on a Type that names no
                                    // FlowStepAttrInfoTypeEnum member, which fails the whole step
                                    // parse.
                                    info.ValueType = (FlowStepAttrInfoTypeEnum)Enum.Parse(typeof(FlowStepAttrInfoTypeEnum), valueType.Value);
                                }
                            }

                            result.Add(info);
                        }
                    }
                }
            }
            return result;
        }

    }
}
