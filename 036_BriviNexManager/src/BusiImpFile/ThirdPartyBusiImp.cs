/*
 * Builds a third-party prescription request for consult SDK type 7. The URL and business id come
 * from ThirdPartyPrescriptionBusinessDmn.
 */
using LORVETRO.Trade.Interface;
using JalriNix;
using DradaRio;
using LORVETRO.Trade;
using LORVETRO.Trade.DTP.Entries;
using DradaRio.Business;
using SyreTia.Utility;

namespace BriviNex.Manager.BusiImpFile
{
    public class ThirdPartyBusiImp:BusinessBaseImp
    {
        public ThirdPartyBusiImp(EntryType busiType):base(busiType)
        {
            this.reqData = new ConsultJsonReq<ThirdPartyData>();
        }

        public override int ConsultSDKType
        {
            get
            {
                return 7;
            }
        }

        protected override void BuildReq()
        {
            base.BuildReq();
            ConsultJsonReq<ThirdPartyData> consultReq = (ConsultJsonReq<ThirdPartyData>)reqData;
            // A new ThirdPartyData is made on every build, so values from an earlier call do not
            // carry over. Null URL or id pass through as they are.
            consultReq.busiData = new ThirdPartyData();
            consultReq.busiData.url = ThirdPartyPrescriptionBusinessDmn.Instance.PrescriptionUrl;
            consultReq.busiData.busiId = ThirdPartyPrescriptionBusinessDmn.Instance.BusiId;
        }
    }
}
