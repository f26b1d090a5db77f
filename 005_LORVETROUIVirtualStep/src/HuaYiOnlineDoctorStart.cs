/*
 * A pass-through step that requests the next step as soon as base initialization finishes.
 */
using LORVETRO.UI.StepNode;

namespace LORVETRO.UI.VirtualStep
{
    class HuaYiOnlineDoctorStart : StepNodeBase
    {
        public override void InitResource()
        {
            base.InitResource();
            this.OnNextRequest();
        }
    }
}
