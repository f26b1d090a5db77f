/*
 * Consult-doctor request builder. The constructor sets a string-typed ConsultJsonReq, and BuildReq
 * fills the common fields through the base classes, then adds subBusiType from ConsultBusinessDmn.
 */
using DradaRio.Store;
using JalriNix;
using DradaRio.Business;
using LORVETRO.Device.VideoSdk;
using DradaRio.User;

namespace BriviNex.Manager.BusiImpFile
{
    /// <summary>
    /// 处理会诊业务;代替ConsultManagerImp类
    /// </summary>
    public class ConsultDoctorBusiImp : DoctorBusiImp
    {
        public ConsultDoctorBusiImp(JalriNix.EntryType busiType)
            : base(busiType)
        {
            reqData = new ConsultJsonReq<string>();
        }

        protected override void BuildReq()
        {
            base.BuildReq();
            ((ConsultJsonReq<string>)reqData).subBusiType = ConsultBusinessDmn.Instance.subBusiType;
        }

    }
}
