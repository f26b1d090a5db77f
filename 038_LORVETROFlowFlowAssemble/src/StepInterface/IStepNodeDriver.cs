using DradaRio.Flow;

namespace VTM.Flow.StepInterface
{
    /// <summary>
    /// 驱动步骤的流程：步骤通过它请求跳转、读写流程资源
    /// </summary>
    public interface IStepNodeDriver
    {
        /// <summary>
        /// 步骤请求跳转，返回是否已跳转
        /// </summary>
        bool OnStepRedrect(IStepNodeBase step, FlowRedrectDirectionEnum direction, FlowRedrectMode mode);

        /// <summary>
        /// 取流程资源，当前流程没有时依次取父流程的
        /// </summary>
        object GetFlowResource(string key);

        /// <summary>
        /// 设置当前流程的资源
        /// </summary>
        void SetFlowResource(string key, object value);
    }
}
