using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using DradaRio.Flow;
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
    }
}
