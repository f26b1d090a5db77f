using System;
using System.IO;
using System.Linq;
using DradaRio.Flow;
using LORVETRO.Flow.FlowAssemble;
using LORVETRO.Flow.FlowAssemble.FlowAssembleFactory;
using LORVETRO.Flow.FlowAssemble.FlowNode;
using LORVETRO.Flow.FlowControl;
using SyreTia.Utility;
using VTM.Flow.StepInterface;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A step of the test flows. Every step of the program is a WPF UserControl, which Mono cannot load;
    /// this one only carries the attributes a flow file sets on a step.
    /// </summary>
    public class FlowTestStep : IStepNodeBase
    {
        public int Kind { get; set; }
        public string Title { get; set; }
        public IStepNodeDriver Driver { get; set; }
        public FlowRedrectMode RedrectMode { get; set; }
        public string ConditionNextSkip { get; set; }
        public bool IsTimeOverStart { get; set; }
        public void InitResource() { }
        public void ClearResource() { }
        public bool NeedSkip() { return false; }
        public void TimeOverEvent() { }
        public void TimeNotifyEvent(int iTime) { }
    }

    /// <summary>
    /// Flow files assembled through 038's AssmebleFactory as FlowDriverManager assembles them.
    /// </summary>
    public class FlowTests
    {
        private static string FlowDir => AppDirectory.GetBaseDir(true) + "FlowAssemble\\";

        private static string Write(string name, string body)
        {
            Directory.CreateDirectory(FlowDir);
            File.WriteAllText(FlowDir + name + ".xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Flow>" + body + "</Flow>");
            return name;
        }

        // The test flows sit beside the shipped ones only while a test runs.
        private static void Remove(params string[] names)
        {
            foreach (string name in names)
            {
                File.Delete(FlowDir + name + ".xml");
            }
        }

        private const string Step = "IStepNodeValue=\"Tests.FlowTestStep\" DLLFileName=\"Tests.dll\"";

        // Steps with next/back numbers, a branch each way, a sub-flow, a FlowStepAttrInfo item and an attached
        // flow that is merged behind step 3 and renumbered after the highest number of the parent (4). A branch
        // without NextNumber keeps its step; a step whose sub-flow file is missing fails the whole flow.
        [Fact]
        public void FlowFileAssemblesStepsBranchesSubFlowAndAttachedFlow()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string sub = Write("测试子流程" + tag, "<FlowInfo FlowName=\"测试子流程" + tag + "\"><StepInfo CurNumber=\"1\" " + Step + "/></FlowInfo>");
            string attach = Write("测试附属流程" + tag,
                "<FlowInfo FlowName=\"测试附属流程" + tag + "\"><FlowBusinessDic><Item Key=\"IsNeedYiBaoDoctor\" Value=\"1\"/></FlowBusinessDic>"
                + "<StepInfo CurNumber=\"1\" NextNumber=\"2\" " + Step + "/>"
                + "<StepInfo CurNumber=\"2\" BackNumber=\"1\" " + Step + "/></FlowInfo>");
            string main = Write("测试流程" + tag,
                "<FlowInfo FlowName=\"测试流程" + tag + "\"><FlowBusinessDic><Item Key=\"QrcodeDataType\" Value=\"3\"/></FlowBusinessDic>"
                + "<StepInfo CurNumber=\"1\" NextNumber=\"2\" StepName=\"首页\" TimeOut=\"90\" " + Step + ">"
                + "<FlowStepAttrInfo><Item AttrName=\"Kind\" Value=\"7\" Type=\"Int\"/><Item AttrName=\"Title\" Value=\"问诊\" Type=\"String\"/></FlowStepAttrInfo></StepInfo>"
                + "<StepInfo CurNumber=\"2\" NextNumber=\"3\" BackNumber=\"1\" " + Step + ">"
                + "<SubFlow FilePath=\"" + sub + "\" AliasName=\"" + sub + "\"/>"
                + "<SwitchNextNumber><Item ConditionKey=\"医生详情\" NextNumber=\"4\"/><Item ConditionKey=\"无跳转\"/></SwitchNextNumber>"
                + "<SwitchBackNumber><Item ConditionKey=\"SubFlowEnd\" BackNumber=\"4\"/></SwitchBackNumber></StepInfo>"
                + "<StepInfo CurNumber=\"3\" NextNumber=\"4\" BackNumber=\"2\" " + Step + "><AttachFlow FilePath=\"" + attach + "\"/></StepInfo>"
                + "<StepInfo CurNumber=\"4\" BackNumber=\"3\" " + Step + "/></FlowInfo>");

            IAssemble flow;
            try
            {
                flow = AssmebleFactory.GetInstance(main);
            }
            finally
            {
                Remove(main, sub, attach);
            }

            Assert.Equal(main, flow.AssembleName);
            Assert.Equal(new ushort[] { 1, 2, 3, 4, 5, 6 }, flow.FlowsTable.Select(n => n.CurStep).ToArray());
            Func<ushort, FlowAssembleNode> node = n => flow.FlowsTable.Single(x => x.CurStep == n);

            // step 3 → attached 5 → 6 → the old next of 3 (4), and back the same way
            Assert.Equal(5, node(3).StepNext);
            Assert.Equal(3, node(5).StepBack);
            Assert.Equal(6, node(5).StepNext);
            Assert.Equal(4, node(6).StepNext);
            Assert.Equal(6, node(4).StepBack);

            // the branches: next by SwitchNextNumber, back by SwitchBackNumber
            Assert.Equal(4, node(2).NextConditionSkip.Single(s => s.ConditionKey == "医生详情").SkipStepNodeNumber);
            Assert.Equal(4, node(2).BackConditionSkip.Single(s => s.ConditionKey == "SubFlowEnd").SkipStepNodeNumber);

            Assert.True(node(2).SubFlow.ContainsKey(sub));
            Assert.Equal("3", flow.FlowConstBusinessDic["QrcodeDataType"]);
            Assert.Equal("1", flow.FlowConstBusinessDic["IsNeedYiBaoDoctor"]);
            Assert.Equal(90, node(1).ShowNodeInfo.TimeOut);

            IStepNodeBase first = node(1).StepNode;
            Assert.NotNull(first);
            Assert.Equal(7, first.GetType().GetProperty("Kind").GetValue(first));
            Assert.Equal("问诊", first.GetType().GetProperty("Title").GetValue(first));

            Assert.Same(flow, FlowDriverManager.Instance.InitAssmebleByFlowName(main)); // assembled once per flow name

            string broken = Write("测试缺子流程" + tag, "<FlowInfo FlowName=\"测试缺子流程" + tag + "\"><StepInfo CurNumber=\"1\" NextNumber=\"2\" " + Step + "/>"
                + "<StepInfo CurNumber=\"2\" BackNumber=\"1\" " + Step + "><SubFlow FilePath=\"无此流程" + tag + "\" AliasName=\"无此流程\"/></StepInfo></FlowInfo>");
            try
            {
                Assert.Null(FlowDriverManager.Instance.InitAssmebleByFlowName(broken));
            }
            finally
            {
                Remove(broken);
            }
        }
    }
}
