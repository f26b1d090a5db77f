/*
 * Runs one assembled flow as a chain of numbered steps. Start begins at the lowest-numbered step.
 * MoveNext and MoveBack pick a target number, taken from a ConditionSkipInfo matching the step's
 * ConditionNextSkip key or else from StepNext or StepBack. GoTo passes over steps that were not
 * created or report NeedSkip, releases the current step, then enters and shows the new one. When
 * no target remains, a child driver closes and hands the ending key to its parent, while a main
 * flow starts over. Step requests come in through OnStepRedrect on the UI thread, and flow
 * resources live in BusinessParaDic under the flow's reader-writer lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using DradaRio.Flow;
using LORVETRO.Flow.FlowAssemble;
using LORVETRO.Flow.FlowAssemble.FlowNode;
using SyreTia.DataDefine;
using SyreTia.Log;
using VTM.Flow.StepInterface;

namespace LORVETRO.Flow.FlowControl
{
    /// <summary>
    /// 驱动一个组装好的流程：按步骤编号进入下一步/上一步，按步骤的ConditionNextSkip走分支，
    /// 跳过NeedSkip的步骤，把有界面的步骤显示到宿主导航视图中。
    /// 子流程的驱动记住父流程的驱动（ParentControlDiver）。
    /// </summary>
    public class FlowControlDriver : IStepNodeDriver
    {
        /// <summary>
        /// Shared manager; it is used to run requests on the UI thread, to make the parent current
        /// when this flow ends, and to close child flows.
        /// </summary>
        private readonly FlowDriverManager manager;

        public FlowControlDriver(FlowDriverManager manager, IAssemble assemble, FlowControlDriver parent, INavigatorView host, string businessName)
        {
            this.manager = manager;
            CurAssembleFlow = assemble;
            ParentControlDiver = parent;
            Host = host;
            BusinessName = businessName;
        }

        /// <summary>
        /// 当前驱动的流程
        /// </summary>
        public IAssemble CurAssembleFlow { get; private set; }

        /// <summary>
        /// 父流程的驱动，主流程为空
        /// </summary>
        public FlowControlDriver ParentControlDiver { get; private set; }

        /// <summary>
        /// 显示步骤的导航视图
        /// </summary>
        public INavigatorView Host { get; private set; }

        /// <summary>
        /// 显示时交给宿主的业务名（宿主为首页时即菜单的流程名）
        /// </summary>
        public string BusinessName { get; private set; }

        /// <summary>
        /// 当前步骤节点
        /// </summary>
        public FlowAssembleNode CurrentNode
        {
            get { return CurAssembleFlow.CurrentStepNode; }
        }

        /// <summary>
        /// 流程的第一步（编号最小的步骤）
        /// </summary>
        public FlowAssembleNode FirstNode
        {
            get
            {
                if (CurAssembleFlow.FlowsTable == null || CurAssembleFlow.FlowsTable.Count == 0)
                {
                    return null;
                }
                // Table order does not matter; with steps numbered 3, 1 and 2, step 1 is first.
                return CurAssembleFlow.FlowsTable.OrderBy(n => n.CurStep).First();
            }
        }

        /// <summary>
        /// 按编号找步骤节点
        /// </summary>
        public FlowAssembleNode FindNode(ushort number)
        {
            // Number 0 means no step. A StepNext or StepBack of 0, or any number not in the table,
            // gives null, and GoTo then ends the flow.
            if (number == 0 || CurAssembleFlow.FlowsTable == null)
            {
                return null;
            }
            return CurAssembleFlow.FlowsTable.FirstOrDefault(n => n.CurStep == number);
        }

        /// <summary>
        /// 下一步的编号：步骤设置了ConditionNextSkip且SwitchNextNumber中有该条件时取它，否则取NextNumber
        /// </summary>
        private static ushort NextNumberOf(FlowAssembleNode node, string conditionKey)
        {
            return SwitchNumber(node.NextConditionSkip, conditionKey, node.StepNext);
        }

        /// <summary>
        /// 上一步的编号：步骤设置了ConditionNextSkip且SwitchBackNumber中有该条件时取它，否则取BackNumber
        /// </summary>
        private static ushort BackNumberOf(FlowAssembleNode node, string conditionKey)
        {
            return SwitchNumber(node.BackConditionSkip, conditionKey, node.StepBack);
        }

        private static ushort SwitchNumber(List<ConditionSkipInfo> skips, string conditionKey, ushort defaultNumber)
        {
            if (!string.IsNullOrEmpty(conditionKey) && skips != null)
            {
                // Only the first entry with a matching key counts. Example: key "A" with entries
                // [A→5] and default 3 gives 5, while key "B", null or empty gives 3.
                ConditionSkipInfo skip = skips.FirstOrDefault(s => s.ConditionKey == conditionKey);
                if (skip != null)
                {
                    return skip.SkipStepNodeNumber;
                }
            }
            return defaultNumber;
        }

        /// <summary>
        /// 从第一步开始运行流程
        /// </summary>
        public void Start(FlowRedrectMode mode)
        {
            // Init runs before a step is chosen. EndFlow calls Start again after Close on a main
            // flow, so each new run reinitializes the assembly.
            CurAssembleFlow.Init();
            // If the lowest step is skipped or not created, the walk continues forward along
            // StepNext.
            FlowAssembleNode first = PassSkipped(FirstNode, true);
            if (first == null)
            {
                PelveNo.Instance.WriteLog(string.Format("流程{0}没有可执行的步骤", CurAssembleFlow.AssembleName), PelveNoTypeEnum.FlowLog);
                return;
            }
            GoTo(first, true, mode, null);
        }

        /// <summary>
        /// 停在第一步但不执行、不显示（该步骤已由别处显示）
        /// </summary>
        public void Attach()
        {
            FlowAssembleNode node = FirstNode;
            // Init, Show and InitResource are not called. Setting Driver lets the step that is
            // already displayed pass the current-step check in OnStepRedrect.
            CurAssembleFlow.CurrentStepNode = node;
            if (node != null && node.StepNode != null)
            {
                node.StepNode.Driver = this;
            }
        }

        /// <summary>
        /// 下一步。返回false表示当前没有步骤
        /// </summary>
        public bool MoveNext(FlowRedrectMode mode)
        {
            FlowAssembleNode node = CurrentNode;
            if (node == null)
            {
                return false;
            }
            // The key the step set while running picks the branch. The same key goes on to EndFlow
            // when there is no next step, so the parent can branch on how the child ended.
            string key = node.StepNode == null ? null : node.StepNode.ConditionNextSkip;
            GoTo(FindNode(NextNumberOf(node, key)), true, mode, key);
            return true;
        }

        /// <summary>
        /// 上一步。流程第一步再后退时回到父流程
        /// </summary>
        public bool MoveBack(FlowRedrectMode mode)
        {
            FlowAssembleNode node = CurrentNode;
            if (node == null)
            {
                return false;
            }
            // Going back also uses ConditionNextSkip, but matches it against BackConditionSkip.
            string key = node.StepNode == null ? null : node.StepNode.ConditionNextSkip;
            FlowAssembleNode target = FindNode(BackNumberOf(node, key));
            // On a main flow with nothing earlier, back is refused and the current step stays. A
            // child flow instead goes through GoTo with null, which ends it and re-enters the
            // parent.
            if (target == null && ParentControlDiver == null)
            {
                return false;
            }
            GoTo(target, false, mode, key);
            return true;
        }

        /// <summary>
        /// 进入步骤节点：跳过NeedSkip的步骤，释放当前步骤，进入并显示新步骤。
        /// node为空时流程走完：子流程回到父流程，父流程按结束步骤留下的条件继续下一步（后退时重新进入父流程的当前步骤）；
        /// 主流程从第一步重新开始。
        /// </summary>
        private void GoTo(FlowAssembleNode node, bool forward, FlowRedrectMode mode, string endKey)
        {
            // Skipping is resolved before LeaveCurrent. If everything ahead is skipped, the
            // current step is released by Close inside EndFlow rather than here.
            node = PassSkipped(node, forward);
            if (node == null)
            {
                EndFlow(forward, mode, endKey);
                return;
            }

            // This must come before CurrentStepNode changes, because LeaveCurrent releases
            // whatever node is current at the time.
            LeaveCurrent();
            CurAssembleFlow.CurrentStepNode = node;
            // StepNode is not null here, because PassSkipped only stops on created steps.
            PelveNo.Instance.WriteLog(string.Format("流程{0}进入步骤{1}:{2}", CurAssembleFlow.AssembleName, node.CurStep, node.StepNode.GetType().FullName), PelveNoTypeEnum.FlowLog);
            Enter(node, mode, true);
        }

        /// <summary>
        /// 跳过NeedSkip的步骤（和没有创建成功的步骤），沿前进或后退方向取下一个要执行的步骤
        /// </summary>
        private FlowAssembleNode PassSkipped(FlowAssembleNode node, bool forward)
        {
            // The guard limits the walk to the table's size, so skip links forming a loop end in
            // null. With 3 nodes, at most three links are followed, and a fourth skipped node
            // returns null.
            int guard = CurAssembleFlow.FlowsTable == null ? 0 : CurAssembleFlow.FlowsTable.Count;
            while (node != null && (node.StepNode == null || node.StepNode.NeedSkip()))
            {
                if (node.StepNode == null)
                {
                    PelveNo.Instance.WriteLog(string.Format("流程{0}步骤{1}没有创建成功，跳过", CurAssembleFlow.AssembleName, node.CurStep), PelveNoTypeEnum.FlowLog);
                }
                if (guard-- <= 0)
                {
                    return null;
                }
                // Skipping follows the plain StepNext or StepBack links; conditional entries are
                // ignored.
                node = FindNode(forward ? node.StepNext : node.StepBack);
            }
            return node;
        }

        private void EndFlow(bool forward, FlowRedrectMode mode, string endKey)
        {
            // Ending the main flow closes it with FlowOver, then starts it again with the caller's
            // mode, so the main flow loops back to its first step.
            if (ParentControlDiver == null)
            {
                Close(FlowRedrectMode.FlowOver);
                Start(mode);
                return;
            }

            FlowControlDriver parent = ParentControlDiver;
            Close(FlowRedrectMode.FlowOver);
            // The parent becomes current before it moves, so the manager's chain and idle checks
            // see the parent while its next step initializes.
            manager.SetCurrent(parent);
            FlowAssembleNode parentNode = parent.CurrentNode;
            if (parentNode == null)
            {
                return;
            }
            if (forward)
            {
                // The parent's current step is the one that started this child. Its next number is
                // chosen with the child's endKey, not with the parent step's own key.
                parent.GoTo(parent.FindNode(NextNumberOf(parentNode, endKey)), true, mode, endKey);
            }
            else
            {
                // Going back past the first child step runs the parent's current step again, with
                // init set to true.
                parent.ReEnter(mode, true);
            }
        }

        /// <summary>
        /// 重新进入当前步骤（回到该流程时），init为false时只显示不执行步骤
        /// </summary>
        public void ReEnter(FlowRedrectMode mode, bool init)
        {
            FlowAssembleNode node = CurrentNode;
            if (node == null)
            {
                // After Close there is no current step, so re-entering runs the flow from its
                // first step.
                Start(mode);
                return;
            }
            if (ParentControlDiver != null)
            {
                // Ancestors are shown first, so the navigator view hosting this flow is on screen
                // before this flow's step is put into it.
                ParentControlDiver.ShowChain();
            }
            Enter(node, mode, init);
        }

        /// <summary>
        /// 从第一步重新运行流程
        /// </summary>
        public void Restart(FlowRedrectMode mode)
        {
            Close(mode);
            Start(mode);
        }

        private void Enter(FlowAssembleNode node, FlowRedrectMode mode, bool init)
        {
            IStepNodeBase step = node.StepNode;
            // Driver and RedrectMode are set before Show and InitResource, so the step can request
            // a redirect while it initializes.
            step.Driver = this;
            step.RedrectMode = mode;
            // Each entry resets the shared idle counter.
            FlowInfo.CheckTimeCount = 0;
            Show(step);
            if (init)
            {
                // This clears a branch key left from an earlier visit, so only a key set during
                // this run steers MoveNext. Resources are handed over before InitResource so the
                // step sees them.
                step.ConditionNextSkip = null;
                HandFlowResources(step);
                step.InitResource();
            }
        }

        /// <summary>
        /// 把本流程设置的资源交给步骤：步骤有同名、可写且类型相符的公共属性时赋值（如手机号查处方时的phoneNum、isFirst）
        /// </summary>
        private void HandFlowResources(IStepNodeBase step)
        {
            IAssemble flow = CurAssembleFlow;
            List<KeyValuePair<string, object>> resources;
            flow.ReaderWriterLock.EnterReadLock();
            try
            {
                // The entries are copied under the read lock and the lock is released before
                // reflection, so property setters run with no lock held.
                resources = flow.BusinessParaDic.ToList();
            }
            finally
            {
                flow.ReaderWriterLock.ExitReadLock();
            }
            foreach (KeyValuePair<string, object> item in resources)
            {
                PropertyInfo p = step.GetType().GetProperty(item.Key, BindingFlags.Instance | BindingFlags.Public);
                // Only BusinessParaDic entries are copied; constants and parent resources are not.
                // The value must be non-null and of the property's type, so an int stored under a
                // bool property's name is not assigned.
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0 && item.Value != null && p.PropertyType.IsInstanceOfType(item.Value))
                {
                    p.SetValue(step, item.Value, null);
                }
            }
        }

        /// <summary>
        /// 有界面的步骤显示到宿主中，虚拟步骤（无内容）不显示
        /// </summary>
        private void Show(IStepNodeBase step)
        {
            UserControl control = step as UserControl;
            // A step that is not a UserControl, has no Content, or belongs to a driver without a
            // host is still run, but is not displayed.
            if (control == null || control.Content == null || Host == null)
            {
                return;
            }
            Host.NavigatorBusiness(control, BusinessName);
        }

        /// <summary>
        /// 从主流程到本流程，依次把各流程的当前步骤显示到各自的宿主中
        /// </summary>
        private void ShowChain()
        {
            if (ParentControlDiver != null)
            {
                // The recursion climbs to the main flow first, so hosts are filled from the
                // outermost inward.
                ParentControlDiver.ShowChain();
            }
            FlowAssembleNode node = CurrentNode;
            if (node != null && node.StepNode != null)
            {
                Show(node.StepNode);
            }
        }

        /// <summary>
        /// 释放当前步骤
        /// </summary>
        private void LeaveCurrent()
        {
            FlowAssembleNode node = CurrentNode;
            if (node == null || node.StepNode == null)
            {
                return;
            }
            IStepNodeBase step = node.StepNode;
            try
            {
                // An exception from ClearResource is logged and swallowed, so navigation still
                // goes on to the next step.
                step.ClearResource();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("步骤释放资源异常:" + step.GetType().FullName, ex, PelveNoTypeEnum.FlowLog);
            }
            // Driver is cleared only if this driver still owns the step, so a step taken over by
            // another driver keeps its new driver.
            if (step.Driver == this)
            {
                step.Driver = null;
            }
        }

        /// <summary>
        /// 结束本流程：释放当前步骤和流程资源
        /// </summary>
        public void Close(FlowRedrectMode mode)
        {
            LeaveCurrent();
            // After this CurrentNode is null, so MoveNext and MoveBack return false and ReEnter
            // starts over.
            CurAssembleFlow.CurrentStepNode = null;
            CurAssembleFlow.UnInit(mode);
        }

        /// <summary>
        /// 处理当前步骤的跳转请求，非当前步骤的请求不处理
        /// </summary>
        public bool OnStepRedrect(IStepNodeBase step, FlowRedrectDirectionEnum direction, FlowRedrectMode mode)
        {
            // Runs on the UI thread through the manager and returns the lambda's result to the
            // caller.
            return manager.Dispatch(() =>
            {
                FlowAssembleNode node = CurrentNode;
                // Requests from a step that is no longer current, or that is driven by another
                // driver, are rejected. An example is a late request from a step already left.
                if (node == null || node.StepNode != step || step.Driver != this)
                {
                    PelveNo.Instance.WriteLog(string.Format("非当前步骤的跳转请求不处理:{0}", step.GetType().FullName), PelveNoTypeEnum.FlowLog);
                    return false;
                }
                if (direction == FlowRedrectDirectionEnum.RedrectHome)
                {
                    // Home is handled before CloseSubFlowsOf, because ReturnToMainFlow closes all
                    // child flows itself.
                    manager.ReturnToMainFlow(mode);
                    return true;
                }
                // 步骤所在流程之上还有子流程在运行时，先结束这些子流程
                manager.CloseSubFlowsOf(this, mode);
                switch (direction)
                {
                    case FlowRedrectDirectionEnum.RedrectNext:
                        return MoveNext(mode);
                    case FlowRedrectDirectionEnum.RedrectPrevious:
                        return MoveBack(mode);
                    case FlowRedrectDirectionEnum.RedrectExit:
                        Restart(mode);
                        return true;
                }
                // Any other direction is not handled and returns false.
                return false;
            });
        }

        /// <summary>
        /// 取流程资源：本流程设置的资源、流程常量，没有时取父流程的
        /// </summary>
        public object GetFlowResource(string key)
        {
            if (key == null)
            {
                return null;
            }
            object value;
            IAssemble flow = CurAssembleFlow;
            flow.ReaderWriterLock.EnterReadLock();
            try
            {
                // Search order is own resources, then flow constants, then the parent chain. A key
                // that is present with a null value returns null and stops the search.
                if (flow.BusinessParaDic.TryGetValue(key, out value) || flow.FlowConstBusinessDic.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            finally
            {
                flow.ReaderWriterLock.ExitReadLock();
            }
            // The lock is released before climbing to the parent, so only one flow's lock is held
            // at a time.
            return ParentControlDiver == null ? null : ParentControlDiver.GetFlowResource(key);
        }

        /// <summary>
        /// 设置本流程的资源，流程结束时清除
        /// </summary>
        public void SetFlowResource(string key, object value)
        {
            if (key == null)
            {
                return;
            }
            IAssemble flow = CurAssembleFlow;
            flow.ReaderWriterLock.EnterWriteLock();
            try
            {
                // An existing value is overwritten, and null values are stored as given.
                flow.BusinessParaDic[key] = value;
            }
            finally
            {
                flow.ReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 当前是否在流程第一步
        /// </summary>
        public bool IsAtFirstStep
        {
            get
            {
                FlowAssembleNode first = FirstNode;
                // This compares node references, so it is false when the flow has no steps or has
                // been closed.
                return first != null && CurrentNode == first;
            }
        }
    }
}
