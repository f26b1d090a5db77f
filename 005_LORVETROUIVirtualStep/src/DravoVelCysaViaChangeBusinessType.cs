/*
 * When system parameter KCysaViaConsult equals 1, this step switches the consult business type to
 * prescription upload. It requests the next step in every case.
 */
using DradaRio.Business;
using DradaRio.SysPara;
using LORVETRO.UI.StepNode;
using JalriNix;

namespace LORVETRO.UI.VirtualStep
{
    class DravoVelCysaViaChangeBusinessType : StepNodeBase
    {
        public override void InitResource()
        {
            base.InitResource();
            if (SystemParasContainer.Instance["KCysaViaConsult"] == 1)
            {
                //切换业务类型为问诊处方上传
                ConsultBusinessDmn.Instance.BusinessType = EntryType.ConsultPrescriptionUpload;
            }
            this.OnNextRequest();
        }
    }
}
