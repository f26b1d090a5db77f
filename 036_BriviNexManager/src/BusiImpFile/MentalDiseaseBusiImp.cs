/*
 * Sends a request with an untyped busiData, adding only the sub-business type from
 * ConsultBusinessDmn.
 */
using LORVETRO.Trade.Interface;
using JalriNix;
using DradaRio;
using LORVETRO.Trade;
using LORVETRO.Trade.DTP.Entries;
using DradaRio.Business;

namespace BriviNex.Manager.BusiImpFile
{
    public class MentalDiseaseBusiImp : DoctorBusiImp
    {
        public MentalDiseaseBusiImp(EntryType busiType):base(busiType)
        {
            this.reqData = new ConsultJsonReq<object>();
        }

        protected override void BuildReq()
        {
            base.BuildReq();
            ConsultJsonReq<object> consultReq = (ConsultJsonReq<object>)reqData;
            // busiData is not set here, so the request carries only what base.BuildReq filled plus
            // this sub-type.
            consultReq.subBusiType = ConsultBusinessDmn.Instance.subBusiType;
        }
    }
}
