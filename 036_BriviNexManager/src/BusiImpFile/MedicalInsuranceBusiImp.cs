/*
 * Fills a ConsultJsonReq<MedicalInsuranceBusinessData> for consult SDK type 9. It joins the
 * insurance record ids with the cached chain and store ids and the user's phone.
 */
using LORVETRO.Trade.Interface;
using JalriNix;
using DradaRio;
using LORVETRO.Trade;
using LORVETRO.Trade.DTP.Entries;
using DradaRio.Business;
using DradaRio.User;

namespace BriviNex.Manager.BusiImpFile
{
    public class MedicalInsuranceBusiImp : DoctorBusiImp
    {

        public MedicalInsuranceBusiImp(EntryType busiType):base(busiType)
        {
            this.reqData = new ConsultJsonReq<MedicalInsuranceBusinessData>();
        }

        public override int ConsultSDKType
        {
            get
            {
                return 9;
            }
        }

        protected override void BuildReq()
        {
            base.BuildReq();
            ConsultJsonReq<MedicalInsuranceBusinessData> consultReq = (ConsultJsonReq<MedicalInsuranceBusinessData>)reqData;
            // If the insurance instance is null, id, flowId and ybId keep their defaults. The
            // chain, store and phone fields are still sent.
            MedicalInsuranceBusinessDmn mdcBusi = MedicalInsuranceBusinessDmn.Instance;
            MedicalInsuranceBusinessData busiData = new MedicalInsuranceBusinessData();
            if (mdcBusi != null)
            {
                busiData.id = mdcBusi.id;
                busiData.flowId = mdcBusi.flowId;
                busiData.ybId = mdcBusi.ybId;
            }
            busiData.chainId = RequestCachData.Instance.chainId;
            busiData.storeId = RequestCachData.Instance.storeID;
            // The phone may have been set from an 11-character card number by
            // DravoVelRemoteBusiImp's constructor.
            busiData.phone = UserInfoDmn.Instance.MobilePhoneNo;
            consultReq.busiData = busiData;
        }
    }
}
