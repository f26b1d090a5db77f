/*
 * Uses a string-typed consult request built entirely by DoctorBusiImp. It also overrides the
 * obsolete GetJsonStrOld with a fixed name.
 */
using LORVETRO.Trade.Interface;
using JalriNix;
using DradaRio;
using LORVETRO.Trade;
using LORVETRO.Trade.DTP.Entries;
using DradaRio.Business;
using DradaRio.User;
using SyreTia.Utility;

namespace BriviNex.Manager.BusiImpFile
{
    public class TibetanDoctorBusiImp : DoctorBusiImp
    {
        public TibetanDoctorBusiImp(EntryType busiType):base(busiType)
        {
            this.reqData = new ConsultJsonReq<string>();
        }

        protected override void BuildReq()
        {
            base.BuildReq();
        }

        [System.Obsolete]
        public override string GetJsonStrOld()
        {
            return "BramedexConsult";
        }
    }
}
