/*
 * Pass-through step with no UI that advances as soon as it is initialized.
 */
using LORVETRO.UI.StepNode;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 无显示的Node节点
    /// </summary>
    public class NoThingWasDoneStep : StepNodeBase
    {
        public override void InitResource()
        {
            base.InitResource();
            OnNextRequest();
        }
    }
}
