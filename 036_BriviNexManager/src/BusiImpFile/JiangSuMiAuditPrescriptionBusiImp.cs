/*
 * Insurance prescription-audit request builder. It derives from BusinessBaseImp directly and
 * reports ConsultSDKType 7. After the common fields, it sends a YiBaoPresInfo built from
 * prescription, store and audit singletons as busiData.
 */
using LORVETRO.Trade;
using DradaRio.Prescription;
using System;
using SyreTia.Log;

namespace BriviNex.Manager.BusiImpFile
{
	public class JiangSuMiAuditPrescriptionBusiImp : BusinessBaseImp
	{
        public JiangSuMiAuditPrescriptionBusiImp(JalriNix.EntryType busiType)
            : base(busiType)
        {
            // The request must be of this type because BuildReq casts reqData back to it.
            reqData = new DradaRio.Business.ConsultJsonReq<DradaRio.Business.YiBaoPresInfo>();
        }

        protected override void BuildReq()
        {
            base.BuildReq();

            DradaRio.Business.ConsultJsonReq<DradaRio.Business.YiBaoPresInfo> reqTemp = (DradaRio.Business.ConsultJsonReq<DradaRio.Business.YiBaoPresInfo>)this.reqData;
            DradaRio.Business.YiBaoPresInfo yiBaoPresInfo = new DradaRio.Business.YiBaoPresInfo();

            // A failure while reading these values is logged, and busiData is still set with
            // whichever fields were filled before the failure.
            try
            {
                yiBaoPresInfo.busiId = DradaRio.Prescription.PrescriptionData.Instance.TaskLongId;
                yiBaoPresInfo.storeId = RequestCachData.Instance.storeIDLong;
                yiBaoPresInfo.storeName = RequestCachData.Instance.storeName;
                yiBaoPresInfo.presUrl = PrescriptionData.Instance.presUrl;
                yiBaoPresInfo.presTypeCode = DradaRio.Business.JiangSuMiAuditPrescriptionBusinessDmn.Instance.presTypeCode;
                yiBaoPresInfo.mCAType = DradaRio.Business.JiangSuMiAuditPrescriptionBusinessDmn.Instance.mCAType;
                yiBaoPresInfo.pharmCaList = DradaRio.Business.ConsultBusinessDmn.Instance.pharmCaList;
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("QuickPrescriptionBusiImp BuildReq ", ex);
            }

            reqTemp.busiData = yiBaoPresInfo;
            // busiType is forced to 0 after base.BuildReq has written the entry type there, so
            // this line must stay after the base call.
            reqTemp.busiType = 0;        
        }

        public override int ConsultSDKType
        {
            get
            {
                return 7;
            }
        }
	}
}
