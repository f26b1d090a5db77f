/*
 * DTP request builder. After the common fields are filled, it turns each DrugDetail in
 * DTPBusinessDmn into a DtpDrugModel and sends that list as busiData, replacing any earlier list.
 * An empty DrugDetails list gives an empty busiData list.
 */
using System.Collections.Generic;
using DradaRio.Store;
using JalriNix;
using DradaRio.Business;
using DradaRio.User;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using SyreTia.Log;

namespace BriviNex.Manager.BusiImpFile
{
    public class DTPBusiImp : DoctorBusiImp
    {
        public DTPBusiImp(JalriNix.EntryType busiType)
            : base(busiType)
        {
            reqData = new ConsultJsonReq<List<DtpDrugModel>>();
        }

        protected override void BuildReq()
        {
            base.BuildReq();
            List<DrugDetail> drugDetails = DTPBusinessDmn.Instance.DrugDetails;

            ConsultJsonReq<List<DtpDrugModel>> reqTemp = (ConsultJsonReq<List<DtpDrugModel>>)reqData;
            List<DtpDrugModel> dtpDrugModels = new List<DtpDrugModel>();
            foreach (DrugDetail drugDetail in drugDetails)
            {
                DtpDrugModel dtpDrugModel = new DtpDrugModel();

                //1处方药 2非处方药
                int otc = -1;
                // chufang 1 maps to otc 1 and 2 maps to otc 0. Any other value, or a null link on
                // the way to it, maps to -1.
                if(drugDetail?.spec?.goods?.chufang == 1)
                {
                    otc = 1;
                }
                else if (drugDetail?.spec?.goods?.chufang == 2)
                {
                    otc = 0;
                }
                else
                {
                    otc = -1;
                }

                dtpDrugModel.drug_id = drugDetail.spec.goods.id;
                dtpDrugModel.drug_name = drugDetail.spec.goods.title;
                dtpDrugModel.drug_compay = drugDetail.spec.goods.firm;
                // Quantity is fixed at 1, and the spec title and price come from the first spec
                // option only.
                dtpDrugModel.drug_num = 1;
                dtpDrugModel.spec = drugDetail.spec.specOption[0].title;
                // Picture path is the prefix joined to the thumbnail, e.g. "img/" and "a.png" give
                // "img/a.png".
                dtpDrugModel.pic_path = drugDetail.imgPrefix + drugDetail.spec.goods.thumb;
                dtpDrugModel.drug_amt = drugDetail.spec.specOption[0].productprice;
                dtpDrugModel.drug_unit = drugDetail.spec.goods.unit;
                dtpDrugModel.appr_number = drugDetail.spec.goods.approval;
                dtpDrugModel.dosage = drugDetail.spec.goods.usage_dosage;
                dtpDrugModel.otc = otc;
                dtpDrugModels.Add(dtpDrugModel);
            }

            reqTemp.busiData = dtpDrugModels;
            
        }
    }
}
