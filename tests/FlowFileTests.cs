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
        // the home menu's flows, the drugstore center's and the main flow are all there, and every step class is used.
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
            Assert.Empty(steps.Except(used));
        }

        private static FlowStepInfo Step(FlowInfo flow, string stepClass)
        {
            return flow.StepInfo.Single(s => s.IStepNodeValue == stepClass);
        }

        private static FlowStepInfo At(FlowInfo flow, ushort number)
        {
            return flow.StepInfo.Single(s => s.CurNumber == number);
        }

        // 定点机构处方: the list's "审方" opens the audit window, which then goes back to the list; the detail's back
        // button returns to the list.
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
            Assert.Equal(list.CurNumber, detail.BackNumber);
        }

        // 含麻登记: the register page's next step is the registration history, whose back step is the register page.
        [Fact]
        public void EphedrineRegisterGoesOnToTheRegistrationHistoryAndBack()
        {
            FlowInfo flow = Parse("含麻登记");
            FlowStepInfo register = Step(flow, "JalriNix.Home.IncludeEphedrineRegister");
            Assert.Equal(register, flow.StepInfo.OrderBy(s => s.CurNumber).First());
            FlowStepInfo history = At(flow, register.NextNumber);
            Assert.Equal("JalriNix.DrugstoreCenter.RegistrationHistory", history.IStepNodeValue);
            Assert.Equal(register.CurNumber, history.BackNumber);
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
        // StepBarInfo, runs through a consult: the SDK events of a video consult (queued, connected, doctor found, talk,
        // over) or the calls of the recorded consult (StartAutoVideo, EndConsultThread), then PharDoNext (which acts in
        // fast mode only) ends the prescription step. Every state reached has its label, and every step ends done.
        [Fact]
        public void EveryConsultStepsProgressRunsFromQueueToDone()
        {
            Type reflect = typeof(AssmebleFactory).Assembly.GetType("LORVETRO.Flow.FlowAssemble.FlowAssembleFactory.ReflectCreateAssemble");
            object factory = reflect.GetProperty("Instance").GetValue(null);
            MethodInfo showNode = reflect.GetMethod("CreateFlowShowNode", BindingFlags.Instance | BindingFlags.NonPublic);
            ConsultBussinessControl ctl = ConsultBussinessControl.Instance;
            Action<string> labelled = where => Assert.All(ctl.ProgressItemList, i => Assert.False(string.IsNullOrEmpty(i.StrStepState), where + " bar " + i.StepIndex));
            List<Tuple<FlowInfo, FlowStepInfo>> consults = ConsultSteps().ToList();
            Assert.Equal(18, consults.Count);

            foreach (Tuple<FlowInfo, FlowStepInfo> c in consults)
            {
                string where = c.Item1.FlowName + " step " + c.Item2.CurNumber;
                FlowShowNode show = (FlowShowNode)showNode.Invoke(factory, new object[] { c.Item2, c.Item1.FlowName });
                ctl.ProgressItemDic.Clear();
                foreach (FlowShowNode si in show.SubShowNodeInfo)
                {
                    ConsultProgressItem item = new ConsultProgressItem((int)si.StepNumber, si.FlowStepName, 0, si.StateDic);
                    ctl.ProgressItemDic.Add(item.StepIndex, item);
                }
                ctl.SetWidth(800); // ConsultProgress.InitDataSource
                ctl.InitProgress();
                Assert.Equal(new[] { 1, 2, 3 }, ctl.ProgressItemDic.Keys.OrderBy(k => k));
                labelled(where);

                if (c.Item2.IStepNodeValue == ConsultPage)
                {
                    ctl.ConsultSdkCallback(new ConsultSDKCallbackData { PEvent = PharmacistEvent.P_ON_MATCH_USER_CHANGE, json_val = "{\"queued\":1}" });
                    foreach (PharmacistEvent e in new[] { PharmacistEvent.P_ON_CONNECT_SERVER, PharmacistEvent.P_ON_FIND_DOCTOR, PharmacistEvent.P_ON_START_TALK, PharmacistEvent.P_CONSULT_OVER })
                    {
                        labelled(where + " before " + e);
                        ctl.ConsultSdkCallback(new ConsultSDKCallbackData { PEvent = e });
                    }
                }
                else
                {
                    foreach (int state in new[] { 1, 2, 99 })
                    {
                        ctl.DoctorDoNext(1, state);
                        labelled(where + " at " + state);
                    }
                    ctl.DoctorDoNext(2, 99);
                }
                Assert.Equal(3, ctl.CurrentItem.StepIndex);
                labelled(where);
                ConsultBusinessDmn.Instance.ConsultType = ValmeViaType.Fast;
                Assert.True(ctl.PharDoNext(99), where);
                Assert.All(ctl.ProgressItemList, i => Assert.Equal(99, i.StepState));
            }
        }

        // A consult page whose next request leads to a step numbered after it (ConsultPage's goes to its BackNumber,
        // ConsultPageWithoutVideoChat's to its NextNumber) is in a flow that sets IsStartTaskOnNext; the recorded consult
        // is entered only from SaveAutoVideoBusi, which saves the business id its signature check reads.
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
                if (consult.IStepNodeValue == RecordedConsultPage)
                {
                    IEnumerable<FlowStepInfo> into = c.Item1.StepInfo.Where(s => s.NextNumber == consult.CurNumber
                        || s.NextContionSkip.Any(k => k.SkipStepNodeNumber == consult.CurNumber));
                    Assert.Equal(new[] { "LORVETRO.UI.View.Views.AutoVideoConsult.SaveAutoVideoBusi" }, into.Select(s => s.IStepNodeValue));
                }
            }
        }

        // The steps that give ConsultPage its doctor (the flow resource "DoctorInfo"; RecipeCheckControl and
        // TibetanDoctorControl set the page's view model), each with the condition keys ("" for the plain next) that
        // leave it with one, or null for every way out: ScanQrcodeWait gets the doctors on its ordinary branch only,
        // GetAutoVideoData only when it found the recorded-video doctor.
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
            { "LORVETRO.UI.View.Views.AutoVideoConsult.GetAutoVideoData", new[] { "自动视频" } },
        };

        // Every way forward from a flow's first step to ConsultPage passes a step that gives the doctor, whose account
        // IsReconnectDoctor and LoginDispatchServer read.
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
