/*
 * Copies the flow's mInsuranceType value into the shared consult business state and advances
 * immediately.
 */
using DradaRio.Business;
using LORVETRO.UI.StepNode;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 成都医保启动
    /// </summary>
    public class ChengDuMIStart : StepNodeBase
    {
        public int InsuranceType
        {
            get
            {
                // Defaults to 0 when the resource is missing or its text is not an integer; for
                // example, "abc" yields 0.
                int type = 0;
                object obj = GetFlowResource("mInsuranceType");
                if (obj != null)
                {
                    int.TryParse(obj.ToString(), out type);
                }
                return type;
            }
        }

        public override void InitResource()
        {
            base.InitResource();
            ConsultBusinessDmn.Instance.mInsuranceType = InsuranceType;
            OnNextRequest();
        }
    }
}
