/*
 * Gives every flow step one shared base. The flow driver is stored in Driver, and all navigation
 * and flow-resource access goes through it, so a step with no driver quietly does nothing. The
 * four request methods differ only in the direction and mode they pass to OnStepRedrectEvent. The
 * lifecycle and timeout hooks are empty virtuals that derived steps override as needed.
 */
using System.Windows.Controls;
using DradaRio.Flow;
using VTM.Flow.StepInterface;

namespace LORVETRO.UI.StepNode
{
    /// <summary>
    /// 流程步骤基类：界面步骤和虚拟步骤（无界面）都从它派生。
    /// 流程驱动进入步骤时设置Driver和RedrectMode并调用InitResource，离开时调用ClearResource；
    /// 步骤通过OnNextRequest/OnBackRequest/OnReturnRequest/OnGoHomeRequest请求跳转，
    /// 通过ConditionNextSkip选择SwitchNextNumber/SwitchBackNumber中的分支。
    /// </summary>
    public class StepNodeBase : UserControl, IStepNodeBase
    {
        /// <summary>
        /// Backing field for IsTimeOverStart; it is protected so derived steps can set it directly
        /// without overriding the property.
        /// </summary>
        protected bool _IsTimeOverStart;

        /// <summary>
        /// 当前驱动该步骤的流程，不在流程中时为空
        /// </summary>
        public IStepNodeDriver Driver { get; set; }

        /// <summary>
        /// 进入该步骤时的跳转模式
        /// </summary>
        public FlowRedrectMode RedrectMode { get; set; }

        /// <summary>
        /// 分支条件，下一步/上一步时按它查找跳转的步骤
        /// </summary>
        public string ConditionNextSkip { get; set; }

        /// <summary>
        /// 步骤是否在流程中，可以请求跳转
        /// </summary>
        public bool IsRedrectEventValid
        {
            // This is the same null test OnStepRedrectEvent uses, so any request made while this
            // is false is ignored.
            get { return Driver != null; }
        }

        /// <summary>
        /// 是否启动步骤自身的超时处理：启动后超时调用TimeOverEvent
        /// </summary>
        public virtual bool IsTimeOverStart
        {
            get { return _IsTimeOverStart; }
            set { _IsTimeOverStart = value; }
        }

        /// <summary>
        /// Empty by default, so a step with nothing to prepare need not override it.
        /// </summary>
        public virtual void InitResource()
        {
        }

        public virtual void ClearResource()
        {
        }

        /// <summary>
        /// The default of false never asks the driver to skip this step.
        /// </summary>
        public virtual bool NeedSkip()
        {
            return false;
        }

        public virtual void TimeOverEvent()
        {
        }

        public virtual void TimeNotifyEvent(int iTime)
        {
        }

        /// <summary>
        /// 请求流程跳转，返回是否已跳转
        /// </summary>
        public bool OnStepRedrectEvent(FlowRedrectDirectionEnum direction, FlowRedrectMode mode)
        {
            // Driver is read once into a local, so the null test and the call use the same
            // reference even if Driver is reassigned in between.
            IStepNodeDriver driver = Driver;
            if (driver == null)
            {
                // Outside a flow the request is dropped, and false tells the caller that nothing
                // moved.
                return false;
            }
            // The driver's answer is returned unchanged.
            return driver.OnStepRedrect(this, direction, mode);
        }

        /// <summary>
        /// 下一步
        /// </summary>
        public virtual void OnNextRequest()
        {
            // Unlike the other three requests this one is virtual, so a step can run its own logic
            // before advancing, or instead of it.
            OnStepRedrectEvent(FlowRedrectDirectionEnum.RedrectNext, FlowRedrectMode.FlowRedrect);
        }

        /// <summary>
        /// 上一步
        /// </summary>
        public void OnBackRequest()
        {
            OnStepRedrectEvent(FlowRedrectDirectionEnum.RedrectPrevious, FlowRedrectMode.FlowRedrect);
        }

        /// <summary>
        /// 退出当前流程，回到流程的第一步
        /// </summary>
        public void OnReturnRequest()
        {
            // Exit and Home both use FlowExit mode; only the direction differs.
            OnStepRedrectEvent(FlowRedrectDirectionEnum.RedrectExit, FlowRedrectMode.FlowExit);
        }

        /// <summary>
        /// 回到首页（主流程）
        /// </summary>
        public void OnGoHomeRequest()
        {
            OnStepRedrectEvent(FlowRedrectDirectionEnum.RedrectHome, FlowRedrectMode.FlowExit);
        }

        /// <summary>
        /// 取流程资源
        /// </summary>
        public object GetFlowResource(string key)
        {
            IStepNodeDriver driver = Driver;
            if (driver == null)
            {
                // Returns null outside a flow, the same as for a missing key, so callers cannot
                // tell the two cases apart.
                return null;
            }
            return driver.GetFlowResource(key);
        }

        /// <summary>
        /// 设置流程资源
        /// </summary>
        public void SetFlowResource(string key, object value)
        {
            IStepNodeDriver driver = Driver;
            // Without a driver the value is discarded.
            if (driver != null)
            {
                driver.SetFlowResource(key, value);
            }
        }
    }
}
