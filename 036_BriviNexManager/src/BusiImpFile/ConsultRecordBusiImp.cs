/*
 * Consult-record request builder. After the common fields are filled, busiData is replaced on
 * every build with a new ConsultRecordData carrying the record code.
 */
using DradaRio.Store;
using JalriNix;
using DradaRio.Business;
using DradaRio.User;
using DradaRio.Prescription;

namespace BriviNex.Manager.BusiImpFile
{
    public class ConsultRecordBusiImp : DoctorBusiImp
    {
        public ConsultRecordBusiImp(JalriNix.EntryType busiType)
            : base(busiType)
        {
            reqData = new ConsultJsonReq<ConsultRecordData>();
        }

        protected override void BuildReq()
        {
            base.BuildReq();

            ConsultJsonReq<ConsultRecordData> reqTemp = (ConsultJsonReq<ConsultRecordData>)reqData;
            // The code is copied only when it is non-null; otherwise busiData keeps the defaults
            // of a fresh ConsultRecordData.
            reqTemp.busiData = new ConsultRecordData();
            if (ConsultRecordBusinessDmn.Instance.RecordData.code != null)
            {
                reqTemp.busiData.code = ConsultRecordBusinessDmn.Instance.RecordData.code;
            }
        }    
    }
}
