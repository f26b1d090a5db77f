/*
 * Keeps the chain of flow drivers, with MainFlowDriver at the root and CurrentFlowDriver at the
 * top, linked through each driver's ParentControlDiver. InitFlow or EnsureMainFlow creates the
 * root. StartSubFlow pushes a child on the current or main driver and chooses where its steps are
 * displayed. CloseSubFlowsOf pops drivers by closing each one down to a target, and the return
 * methods and driver redirects build on it. The public entry points wrap their work in Dispatch so
 * it runs on the UI dispatcher, and TimeOutCheck with StartDefaultWhenTimeOut handle idle time
 * against DefaultFlowName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DradaRio.Flow;
using DradaRio.View;
using LORVETRO.Flow.FlowAssemble;
using LORVETRO.Flow.FlowAssemble.FlowAssembleFactory;
using LORVETRO.Flow.FlowAssemble.FlowNode;
using SyreTia.DataDefine;
using SyreTia.Log;
using VTM.Flow.StepInterface;

namespace LORVETRO.Flow.FlowControl
{
    /// <summary>
    /// 流程驱动管理：主流程（FlowAssemble/主流程.xml，首页）显示在主窗口中；首页菜单、药店中心菜单按流程名启动子流程，
    /// 子流程的步骤显示在启动它的步骤（导航视图）中；子流程可以返回父流程或主流程；空闲超时回到默认流程。
    /// </summary>
    public class FlowDriverManager
    {
        /// <summary>
        /// 主流程的流程名
        /// </summary>
        public const string MainFlowName = "主流程";

        private static FlowDriverManager _Instance = null;
        private static object SyncRoot = new object();

        public static FlowDriverManager Instance
        {
            get
            {
                // The single instance is created under SyncRoot on first access; the constructor
                // is private.
                lock (SyncRoot)
                {
                    if (_Instance == null)
                        System.Threading.Interlocked.CompareExchange(ref _Instance, new FlowDriverManager(), null);
                }
                return _Instance;
            }
        }

        private FlowDriverManager()
        {
        }

        /// <summary>
        /// 默认流程（首页菜单中显示顺序最小的功能），超时回到它
        /// </summary>
        public string DefaultFlowName { get; set; }

        /// <summary>
        /// 主流程的驱动
        /// </summary>
        public FlowControlDriver MainFlowDriver { get; private set; }

        /// <summary>
        /// 当前运行的流程驱动
        /// </summary>
        public FlowControlDriver CurrentFlowDriver { get; private set; }

        /// <summary>
        /// Internal so that a child driver can make its parent current when it ends.
        /// </summary>
        internal void SetCurrent(FlowControlDriver driver)
        {
            CurrentFlowDriver = driver;
        }

        /// <summary>
        /// 组装主流程并从第一步开始运行，主流程显示在主窗口中
        /// </summary>
        public void InitFlow()
        {
            IAssemble main = InitAssmebleByFlowName(MainFlowName);
            if (main == null)
            {
                // If assembly fails, the drivers already running are left untouched.
                return;
            }
            if (MainFlowDriver != null)
            {
                // A null target closes every running driver, the old main included, before it is
                // replaced.
                CloseSubFlowsOf(null, FlowRedrectMode.ExternalExit);
            }
            // The host may be null; steps then run without being displayed, because Show returns
            // early.
            INavigatorView host = NavigatorContainer.Instance.MainContent ?? Application.Current?.MainWindow as INavigatorView;
            MainFlowDriver = new FlowControlDriver(this, main, null, host, MainFlowName);
            CurrentFlowDriver = MainFlowDriver;
            MainFlowDriver.Start(FlowRedrectMode.None);
        }

        /// <summary>
        /// 按流程名组装流程（FlowAssemble/流程名.xml），组装结果按流程名缓存
        /// </summary>
        public IAssemble InitAssmebleByFlowName(string flowName)
        {
            try
            {
                return AssmebleFactory.GetInstance(flowName);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into null, which every caller treats as
                // failure.
                PelveNo.Instance.WriteLog("组装流程失败:" + flowName, ex, PelveNoTypeEnum.FlowLog);
                return null;
            }
        }

        /// <summary>
        /// 启动子流程：flowName为当前步骤的子流程别名或流程名。
        /// isFromMainFlow为true时先结束所有子流程，从主流程启动（首页菜单）；否则从当前流程启动（药店中心菜单）。
        /// 子流程的步骤显示在当前步骤中（当前步骤是导航视图时），否则显示在当前流程的宿主中。
        /// </summary>
        public void StartSubFlow(string flowName, FlowRedrectMode mode = FlowRedrectMode.NoReDrect, bool isFromMainFlow = false)
        {
            Dispatch(() =>
            {
                if (string.IsNullOrEmpty(flowName))
                {
                    return false;
                }
                if (isFromMainFlow || CurrentFlowDriver == null)
                {
                    // With no current driver, or when starting from the home menu, the main driver
                    // is ensured and all its children are closed, so main becomes the parent.
                    if (!EnsureMainFlow())
                    {
                        return false;
                    }
                    CloseSubFlowsOf(MainFlowDriver, mode);
                }

                FlowControlDriver parent = CurrentFlowDriver;
                FlowAssembleNode parentNode = parent.CurrentNode;
                IAssemble assemble = null;
                // If the step's SubFlow map lists the name with a null value, the flow is
                // assembled and stored there for reuse. If the name is missing, it is assembled
                // without being stored.
                if (parentNode != null && parentNode.SubFlow != null && parentNode.SubFlow.TryGetValue(flowName, out assemble) && assemble == null)
                {
                    assemble = InitAssmebleByFlowName(flowName);
                    parentNode.SubFlow[flowName] = assemble;
                }
                if (assemble == null)
                {
                    assemble = InitAssmebleByFlowName(flowName);
                }
                if (assemble == null)
                {
                    return false;
                }

                // 同一流程已在运行时，先回到它的父流程
                for (FlowControlDriver d = parent; d != null; d = d.ParentControlDiver)
                {
                    if (d.CurAssembleFlow == assemble)
                    {
                        if (d.ParentControlDiver == null)
                        {
                            return false;
                        }
                        parent = d.ParentControlDiver;
                        CloseSubFlowsOf(parent, mode);
                        break;
                    }
                }

                INavigatorView host = parent.Host;
                string businessName = parent.BusinessName;
                INavigatorView stepView = parent.CurrentNode == null ? null : parent.CurrentNode.StepNode as INavigatorView;
                // When the parent's current step is itself a navigator view, the child is
                // displayed inside it under the child flow's name. Otherwise the parent's host and
                // business name are reused.
                if (stepView != null)
                {
                    host = stepView;
                    businessName = assemble.AssembleName;
                }

                PelveNo.Instance.WriteLog(string.Format("启动子流程{0}，父流程{1}", flowName, parent.CurAssembleFlow.AssembleName), PelveNoTypeEnum.FlowLog);
                FlowControlDriver driver = new FlowControlDriver(this, assemble, parent, host, businessName);
                // The child is made current before Start, so calls made while its first step
                // initializes treat it as the top of the chain.
                CurrentFlowDriver = driver;
                driver.Start(mode);
                return true;
            });
        }

        /// <summary>
        /// 结束所有子流程，回到主流程并重新进入主流程的当前步骤（不执行步骤时只显示）
        /// </summary>
        public void ReturnToMainFlow(FlowRedrectMode mode)
        {
            Dispatch(() =>
            {
                if (MainFlowDriver == null)
                {
                    return false;
                }
                CloseSubFlowsOf(MainFlowDriver, mode);
                // Only the 不执行步骤 mode re-displays the step without running InitResource again.
                MainFlowDriver.ReEnter(mode, mode != FlowRedrectMode.不执行步骤);
                return true;
            });
        }

        /// <summary>
        /// 结束当前子流程，回到父流程并重新进入父流程的当前步骤
        /// </summary>
        public void ReturnToParentFlow(FlowRedrectMode mode)
        {
            Dispatch(() =>
            {
                FlowControlDriver current = CurrentFlowDriver;
                if (current == null || current.ParentControlDiver == null)
                {
                    return false;
                }
                FlowControlDriver parent = current.ParentControlDiver;
                // Closes the current driver and anything above the parent, leaving the parent
                // current.
                CloseSubFlowsOf(parent, mode);
                parent.ReEnter(mode, mode != FlowRedrectMode.不执行步骤);
                return true;
            });
        }

        /// <summary>
        /// 空闲超时：回到主流程，由首页重新进入默认流程；首页没有启动流程时启动默认流程
        /// </summary>
        public void StartDefaultWhenTimeOut()
        {
            Dispatch(() =>
            {
                // Nothing happens when there is no main driver or when the main window shows a
                // page outside the flow.
                if (MainFlowDriver == null || IsMainWindowOutsideFlow)
                {
                    return false;
                }
                PelveNo.Instance.WriteLog("超时回到默认流程:" + DefaultFlowName, PelveNoTypeEnum.FlowLog);
                // The outer lambda already runs on the UI thread, so this nested Dispatch runs
                // inline, and the check below sees its result.
                ReturnToMainFlow(FlowRedrectMode.GotoReciprocalPageAsRoutine);
                // If the home step started a flow itself while re-entering, the current driver is
                // no longer main and the default flow is not started a second time.
                if (CurrentFlowDriver == MainFlowDriver && !string.IsNullOrEmpty(DefaultFlowName))
                {
                    StartSubFlow(DefaultFlowName, FlowRedrectMode.TimeOut, true);
                }
                return true;
            });
        }

        /// <summary>
        /// 每秒由主窗口在空闲时调用，checkCount为空闲秒数。
        /// 当前步骤配置了TimeOut时通知步骤剩余秒数；步骤启动了自身超时处理（IsTimeOverStart）时，到时调用TimeOverEvent并重新计数。
        /// 返回0：由步骤计时，主窗口不做处理；-2：步骤超时或未配置超时且不在默认流程首页，主窗口回到默认流程；-1：已在首页。
        /// </summary>
        public int TimeOutCheck(ref int checkCount)
        {
            FlowControlDriver driver = CurrentFlowDriver;
            FlowAssembleNode node = driver == null ? null : driver.CurrentNode;
            if (node == null || node.StepNode == null)
            {
                return -1;
            }
            // Without ShowNodeInfo the step has no timeout of its own.
            int timeOut = node.ShowNodeInfo == null ? 0 : node.ShowNodeInfo.TimeOut;

            // Example with timeOut 60: at 45 idle seconds the step is told 15 remain, and at 60
            // the counter is reset through ref and TimeOverEvent runs. Either way 0 is returned.
            if (node.StepNode.IsTimeOverStart)
            {
                if (timeOut > 0 && checkCount >= timeOut)
                {
                    checkCount = 0;
                    node.StepNode.TimeOverEvent();
                }
                else if (timeOut > 0)
                {
                    node.StepNode.TimeNotifyEvent(timeOut - checkCount);
                }
                return 0;
            }

            if (timeOut > 0)
            {
                // Without the step's own handling, timeOut 60 gives a notice of 15 at 45 seconds,
                // and -2 once 60 is reached.
                if (checkCount < timeOut)
                {
                    node.StepNode.TimeNotifyEvent(timeOut - checkCount);
                    return 0;
                }
                return -2;
            }

            // With no step timeout there is no notice; home returns -1 and anywhere else returns
            // -2.
            if (IsAtHome(driver))
            {
                return -1;
            }
            return -2;
        }

        /// <summary>
        /// 主窗口显示的不是流程步骤（如设备未登录、令牌失效时的登录页）：超时不回首页，登录页保持
        /// </summary>
        private static bool IsMainWindowOutsideFlow
        {
            get
            {
                ContentControl frame = JalriNix.MainWindow.MainFrame;
                // A null frame or empty content counts as inside the flow.
                return frame != null && frame.Content != null && !(frame.Content is IStepNodeBase);
            }
        }

        /// <summary>
        /// 在主流程，或在默认流程的第一步
        /// </summary>
        private bool IsAtHome(FlowControlDriver driver)
        {
            if (driver == MainFlowDriver)
            {
                return true;
            }
            // A direct child of main running the default flow, and standing at its first step,
            // also counts as home.
            return driver.ParentControlDiver == MainFlowDriver
                && driver.CurAssembleFlow.AssembleName == DefaultFlowName
                && driver.IsAtFirstStep;
        }

        /// <summary>
        /// 没有主流程驱动时（未调用InitFlow，如登录后直接显示首页）建立主流程驱动，停在第一步（首页已显示）
        /// </summary>
        private bool EnsureMainFlow()
        {
            if (MainFlowDriver != null)
            {
                return true;
            }
            IAssemble main = InitAssmebleByFlowName(MainFlowName);
            if (main == null)
            {
                return false;
            }
            INavigatorView host = NavigatorContainer.Instance.MainContent ?? Application.Current?.MainWindow as INavigatorView;
            MainFlowDriver = new FlowControlDriver(this, main, null, host, MainFlowName);
            CurrentFlowDriver = MainFlowDriver;
            // Attach leaves the home page as already displayed; it is neither run nor
            // re-initialized.
            MainFlowDriver.Attach();
            return true;
        }

        /// <summary>
        /// 结束target之上运行的所有子流程，target成为当前流程；target为空时结束全部流程
        /// </summary>
        internal void CloseSubFlowsOf(FlowControlDriver target, FlowRedrectMode mode)
        {
            bool inChain = target == null;
            // The target must be the current driver or one of its ancestors. Otherwise nothing is
            // closed and the chain stays as it is.
            for (FlowControlDriver d = CurrentFlowDriver; d != null && !inChain; d = d.ParentControlDiver)
            {
                inChain = d == target;
            }
            if (!inChain)
            {
                return;
            }
            // Drivers are closed from the top down, each releasing its step and uninitializing its
            // flow; CurrentFlowDriver ends at the target, or at null for a null target.
            while (CurrentFlowDriver != null && CurrentFlowDriver != target)
            {
                CurrentFlowDriver.Close(mode);
                CurrentFlowDriver = CurrentFlowDriver.ParentControlDiver;
            }
        }

        /// <summary>
        /// 在界面线程上执行流程跳转
        /// </summary>
        internal bool Dispatch(Func<bool> action)
        {
            var dispatcher = Application.Current == null ? null : Application.Current.Dispatcher;
            // With no application or dispatcher, or when already on the UI thread, the action runs
            // inline, so nested Dispatch calls do not re-queue.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                return action();
            }
            // Invoke blocks the calling thread until the action has finished on the UI thread,
            // then returns its result.
            return dispatcher.Invoke(action);
        }
    }
}
