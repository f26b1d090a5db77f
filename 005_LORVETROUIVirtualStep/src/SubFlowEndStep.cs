/*
 * Ends a sub-flow by setting the SubFlowEnd branch condition and then requesting the next step
 * straight away.
 */
using DradaRio.Business;
using LORVETRO.UI.StepNode;

namespace LORVETRO.UI.VirtualStep
{
    public class SubFlowEndStep : StepNodeBase
    {
        public override void InitResource()
        {
            base.InitResource();
            this.ConditionNextSkip = "SubFlowEnd";
            this.OnNextRequest();
        }
    }
}
