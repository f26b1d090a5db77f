using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using BriviNex.VisualCall;
using DradaRio.Business;
using DradaRio.Flow;
using JalriNix;
using LORVETRO.Flow.FlowAssemble.FlowAssembleFactory;
using SyreTia.Utility;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The shipped flow files (FlowAssemble/*.xml beside the exe), read by 038's parser as the engine reads them.
    /// The steps are WPF UserControls, which Mono cannot load: the program's step classes are read from its
    /// metadata, not loaded.
    /// </summary>
    public class FlowFileTests
    {
        private const string StepNodeBase = "LORVETRO.UI.StepNode.StepNodeBase";

        /// <summary>
        /// Full names of the program's classes that derive from StepNodeBase, read from the assembly's metadata.
        /// </summary>
        private static HashSet<string> ProgramSteps()
        {
            string file = typeof(AssmebleFactory).Assembly.Location;
            using (var pe = new PEReader(File.OpenRead(file)))
            {
                MetadataReader md = pe.GetMetadataReader();
                Func<TypeDefinitionHandle, string> name = h =>
                {
                    TypeDefinition t = md.GetTypeDefinition(h);
                    return md.GetString(t.Namespace) + "." + md.GetString(t.Name);
                };
                var steps = new HashSet<string>();
                foreach (TypeDefinitionHandle h in md.TypeDefinitions)
                {
                    EntityHandle b = md.GetTypeDefinition(h).BaseType;
                    while (!b.IsNil && b.Kind == HandleKind.TypeDefinition)
                    {
                        if (name((TypeDefinitionHandle)b) == StepNodeBase)
                        {
                            steps.Add(name(h));
                            break;
                        }
                        b = md.GetTypeDefinition((TypeDefinitionHandle)b).BaseType;
                    }
                }
                return steps;
            }
        }

        private static FlowInfo Parse(string flowName)
        {
            Type reflect = typeof(AssmebleFactory).Assembly.GetType("LORVETRO.Flow.FlowAssemble.FlowAssembleFactory.ReflectCreateAssemble");
            object parser = reflect.GetProperty("Instance").GetValue(null);
            MethodInfo parse = reflect.GetMethod("ParseXmlToFlowInfo", BindingFlags.Instance | BindingFlags.NonPublic);
            try
            {
                return (FlowInfo)parse.Invoke(parser, new object[] { flowName });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        // Every shipped flow parses, names only StepNodeBase classes of the program, and points only at its own steps;
        // the home menu's flows, the drugstore center's and the main flow are all there, and every step class is used
        // but GetAutoVideoData, whose work DownloadVideoStep does in full.
        [Fact]
        public void ShippedFlowsParseNameProgramStepsAndPointAtExistingSteps()
        {
            string dir = AppDirectory.GetBaseDir(true) + "FlowAssemble";
            string[] flows = Directory.GetFiles(dir, "*.xml").Select(Path.GetFileNameWithoutExtension).ToArray();
            HashSet<string> steps = ProgramSteps();
            Assert.Contains("JalriNix.HomePage", steps);
            var used = new HashSet<string>();

            foreach (string name in flows)
            {
                FlowInfo flow = Parse(name);
                Assert.Equal(name, flow.FlowName);
                Assert.NotEmpty(flow.StepInfo);
                var numbers = new HashSet<ushort>(flow.StepInfo.Select(s => s.CurNumber));
                Assert.Equal(flow.StepInfo.Count, numbers.Count);

                foreach (FlowStepInfo step in flow.StepInfo)
                {
                    string where = name + " step " + step.CurNumber;
                    Assert.True(steps.Contains(step.IStepNodeValue), where + ": " + step.IStepNodeValue + " is no StepNodeBase class of the program");
                    used.Add(step.IStepNodeValue);
                    foreach (ushort target in new[] { step.NextNumber, step.BackNumber }
                        .Concat(step.NextContionSkip.Select(c => c.SkipStepNodeNumber))
                        .Concat(step.BackConditionSkip.Select(c => c.SkipStepNodeNumber)))
                    {
                        Assert.True(target == 0 || numbers.Contains(target), where + " points at missing step " + target);
                    }
                    Assert.All(step.NextContionSkip.Concat(step.BackConditionSkip), c => Assert.False(string.IsNullOrEmpty(c.ConditionKey), where));
                    Assert.All(step.SubFlowInfo.Keys, alias => Assert.Contains(alias, flows));
                }
            }

            var menu = System.Xml.Linq.XDocument.Load(AppDirectory.GetBaseDir(true) + "Config/ServerPara/FunctionCfg.xml")
                .Descendants("item").Select(i => (string)i.Attribute("displayName"));
            Assert.All(menu.Concat(new[] { "主流程", "药店中心" }), f => Assert.Contains(f, flows));
            Assert.Equal(new[] { "LORVETRO.UI.View.Views.AutoVideoConsult.GetAutoVideoData" }, steps.Except(used));
        }

        private static FlowStepInfo Step(FlowInfo flow, string stepClass)
        {
            return flow.StepInfo.Single(s => s.IStepNodeValue == stepClass);
        }

        private static FlowStepInfo At(FlowInfo flow, ushort number)
        {
            return flow.StepInfo.Single(s => s.CurNumber == number);
        }

        // 定点机构处方: the list's "审方" opens the audit window, which then goes back to the list; the detail's 返回
        // (its next request) returns to the list.
        [Fact]
        public void FixedInstitutionPrescriptionAuditKeyReachesTheAuditStepAndTheDetailGoesBackToTheList()
        {
            FlowInfo flow = Parse("定点机构处方");
            FlowStepInfo list = Step(flow, "LORVETRO.UI.View.Views.DrugstoreCenter.JiangSuYiBao.JiangSuYiBaoPrescriptionList");
            FlowStepInfo audit = At(flow, list.NextContionSkip.Single(c => c.ConditionKey == "审方").SkipStepNodeNumber);
            Assert.Equal("LORVETRO.UI.VirtualStep.ShowPrescriptionCheckingWindow", audit.IStepNodeValue);
            Assert.Equal(list.CurNumber, audit.NextNumber);
            FlowStepInfo detail = At(flow, list.NextNumber);
            Assert.Equal("LORVETRO.UI.View.Views.AllMedicalInsurance.JiangSuMedicalInsurance.PrescriptionDetail", detail.IStepNodeValue);
            Assert.Equal(list.CurNumber, detail.NextNumber);
        }

        private const string ConsultPage = "JalriNix.Home.ConsultPage";
        private const string RecordedConsultPage = "JalriNix.Home.ConsultPageWithoutVideoChat";

        /// <summary>
        /// The consult steps of the shipped flows, each with its flow.
        /// </summary>
        private static IEnumerable<Tuple<FlowInfo, FlowStepInfo>> ConsultSteps()
        {
            foreach (string file in Directory.GetFiles(AppDirectory.GetBaseDir(true) + "FlowAssemble", "*.xml"))
            {
                FlowInfo flow = Parse(Path.GetFileNameWithoutExtension(file));
                foreach (FlowStepInfo step in flow.StepInfo.Where(s => s.IStepNodeValue == ConsultPage || s.IStepNodeValue == RecordedConsultPage))
                {
                    yield return Tuple.Create(flow, step);
                }
            }
        }

        // Each consult step's progress bar, built as ProgressInit builds it from the show node 038 makes of the step's
        // StepBarInfo, starts queued at its first bar and runs in the SDK's own mode (DoctorDoNext: connecting, connected,
        // talk over) to the prescription bar's 审核中; every state reached has its label.
        [Fact]
        public void EveryConsultStepsProgressStartsAndRunsToTheAudit()
        {
            Type reflect = typeof(AssmebleFactory).Assembly.GetType("LORVETRO.Flow.FlowAssemble.FlowAssembleFactory.ReflectCreateAssemble");
            object factory = reflect.GetProperty("Instance").GetValue(null);
            MethodInfo showNode = reflect.GetMethod("CreateFlowShowNode", BindingFlags.Instance | BindingFlags.NonPublic);
            ConsultBussinessControl ctl = ConsultBussinessControl.Instance;
            ValmeViaType consultType = ConsultBusinessDmn.Instance.ConsultType;
            List<KeyValuePair<int, ConsultProgressItem>> items = ctl.ProgressItemDic.ToList();
            try
            {
                foreach (Tuple<FlowInfo, FlowStepInfo> c in ConsultSteps())
                {
                    string where = c.Item1.FlowName + " step " + c.Item2.CurNumber;
                    FlowShowNode show = (FlowShowNode)showNode.Invoke(factory, new object[] { c.Item2, c.Item1.FlowName });
                    ctl.ProgressItemDic.Clear();
                    foreach (FlowShowNode si in show.SubShowNodeInfo)
                    {
                        ConsultProgressItem item = new ConsultProgressItem(si.StepNumber, si.FlowStepName, 0, si.StateDic);
                        ctl.ProgressItemDic.Add(item.StepIndex, item);
                    }
                    ctl.SetWidth(800); // ConsultProgress.InitDataSource
                    ctl.InitProgress();
                    Assert.Equal(new[] { 1, 2, 3 }, ctl.ProgressItemDic.Keys.OrderBy(k => k));
                    foreach (int[] next in new[] { new[] { 1, 1 }, new[] { 1, 2 }, new[] { 2, 99 } })
                    {
                        Assert.All(ctl.ProgressItemList, i => Assert.False(string.IsNullOrEmpty(i.StrStepState), where + " bar " + i.StepIndex));
                        ctl.DoctorDoNext(next[0], next[1]);
                    }
                    Assert.Equal(3, ctl.CurrentItem.StepIndex);
                    Assert.Equal(1, ctl.CurrentItem.StepState);
                    Assert.False(string.IsNullOrEmpty(ctl.CurrentItem.StrStepState), where);
                }
            }
            finally
            {
                ctl.ProgressItemDic.Clear();
                items.ForEach(i => ctl.ProgressItemDic.Add(i.Key, i.Value));
                ConsultBusinessDmn.Instance.ConsultType = consultType;
            }
        }

        // A consult page whose next request leads to a step numbered after it (ConsultPage's goes to its BackNumber,
        // ConsultPageWithoutVideoChat's to its NextNumber) is in a flow that sets IsStartTaskOnNext; every consult flow
        // sets IsPrescriptionCheck, without which ConsultPage skips the audit; the recorded consult is entered only from
        // SaveAutoVideoBusi, which saves the business id its signature check reads, after DownloadVideoStep, the one step
        // that downloads the video whose file it plays.
        [Fact]
        public void FlowsWithStepsAfterTheConsultGoOnToThem()
        {
            foreach (Tuple<FlowInfo, FlowStepInfo> c in ConsultSteps())
            {
                FlowStepInfo consult = c.Item2;
                ushort next = consult.IStepNodeValue == ConsultPage ? consult.BackNumber : consult.NextNumber;
                string onNext;
                c.Item1.FlowBusinessDic.TryGetValue("IsStartTaskOnNext", out onNext);
                Assert.True(next <= consult.CurNumber || onNext == "1", c.Item1.FlowName + " goes on to step " + next);
                string check;
                c.Item1.FlowBusinessDic.TryGetValue("IsPrescriptionCheck", out check);
                Assert.True(check == "1", c.Item1.FlowName + " skips the prescription audit");
                if (consult.IStepNodeValue == RecordedConsultPage)
                {
                    Func<ushort, IEnumerable<string>> into = n => c.Item1.StepInfo.Where(s => s.NextNumber == n
                        || s.NextContionSkip.Any(k => k.SkipStepNodeNumber == n)).Select(s => s.IStepNodeValue);
                    FlowStepInfo save = Step(c.Item1, "LORVETRO.UI.View.Views.AutoVideoConsult.SaveAutoVideoBusi");
                    Assert.Equal(new[] { save.IStepNodeValue }, into(consult.CurNumber));
                    Assert.Equal(new[] { "LORVETRO.UI.View.Views.AutoVideoConsult.DownloadVideoStep" }, into(save.CurNumber));
                }
            }
        }

        // The steps that give ConsultPage its doctor (the flow resource "DoctorInfo"; RecipeCheckControl and
        // TibetanDoctorControl set the page's view model), each with the condition keys ("" for the plain next) that
        // leave it with one, or null for every way out: ScanQrcodeWait gets the doctors on its ordinary branch only.
        private static readonly Dictionary<string, string[]> DoctorSteps = new Dictionary<string, string[]>
        {
            { "JalriNix.ConsultDoctorControl", null },
            { "JalriNix.SpecialSelectDoctorControl", null },
            { "JalriNix.FamousDoctor.FamousDoctorControl", null },
            { "JalriNix.RecipeCheckControl", null },
            { "JalriNix.ConsultRecordDetailsPage", null },
            { "JalriNix.BrameDex.UserControls.TibetanDoctorControl", null },
            { "LORVETRO.UI.View.Drugs", null },
            { "LORVETRO.UI.View.Views.ChronicDiseasesReDiagnosis.ConsultRecord", null },
            { "LORVETRO.UI.VirtualStep.IsHaveYibaoDoctor", null },
            { "LORVETRO.UI.VirtualStep.IsHaveYibaoHospitalDoctor", null },
            { "LORVETRO.UI.VirtualStep.MedicalInsuranceScanQrcodeStep", null },
            { "LORVETRO.UI.VirtualStep.ScanQrcodeWait", new[] { "" } },
        };

        // Every way forward from a flow's first step to ConsultPage passes a step that gives the doctor, whose account
        // IsReconnectDoctor and LoginDispatchServer read. The one exception is 慢病复诊's ConsultRecord when the record's
        // doctor is offline and the customer goes on: it gives no doctor and the dispatcher matches an online one.
        [Fact]
        public void EveryWayIntoTheConsultPageHasADoctor()
        {
            foreach (string file in Directory.GetFiles(AppDirectory.GetBaseDir(true) + "FlowAssemble", "*.xml"))
            {
                FlowInfo flow = Parse(Path.GetFileNameWithoutExtension(file));
                var seen = new HashSet<Tuple<ushort, bool>>();
                var open = new Stack<Tuple<ushort, bool>>();
                open.Push(Tuple.Create(flow.StepInfo.Min(s => s.CurNumber), false));
                while (open.Count > 0)
                {
                    Tuple<ushort, bool> at = open.Pop();
                    FlowStepInfo step = flow.StepInfo.SingleOrDefault(s => s.CurNumber == at.Item1);
                    if (step == null || !seen.Add(at))
                        continue;
                    if (step.IStepNodeValue == ConsultPage)
                    {
                        Assert.True(at.Item2, flow.FlowName + " reaches its consult step " + step.CurNumber + " with no doctor");
                        continue;
                    }
                    string[] keys;
                    bool gives = DoctorSteps.TryGetValue(step.IStepNodeValue, out keys);
                    foreach (var way in new[] { Tuple.Create("", step.NextNumber) }.Concat(step.NextContionSkip.Select(c => Tuple.Create(c.ConditionKey, c.SkipStepNodeNumber))))
                    {
                        open.Push(Tuple.Create(way.Item2, at.Item2 || gives && (keys == null || keys.Contains(way.Item1))));
                    }
                }
            }
        }
    }
}
