/*
 * Builds a medicare prescription request. Psychiatry picks the business type. The
 * medical-insurance form in MedicarePrescriptionBusinessDmn.data is turned into the readable text
 * fields of a MedicarePrescriptionBusiData. When data is null, an empty busiData is still
 * attached.
 */
using LORVETRO.Trade.Interface;
using JalriNix;
using DradaRio;
using LORVETRO.Trade;
using LORVETRO.Trade.DTP.Entries;
using DradaRio.Business;
using SyreTia.Reflex;
using SyreTia.Log;
using System.Xml.Serialization;
using SyreTia.Utility;

using DradaRio.User;
namespace BriviNex.Manager.BusiImpFile
{
    public class MedicarePrescriptionBusiImp:DoctorBusiImp
    {
        public MedicarePrescriptionBusiImp(EntryType busiType)
            : base(busiType)
        {
            if (reqData == null)
            {
                reqData = new ConsultJsonReq<MedicarePrescriptionBusiData>();
            }
        }

        protected override void BuildReq()
        {
            base.BuildReq();
            ConsultJsonReq<MedicarePrescriptionBusiData> consultJsonReq = (ConsultJsonReq<MedicarePrescriptionBusiData>)reqData;
            MedicarePrescriptionBusinessDmn medicarePrescriptionBusinessDmn = MedicarePrescriptionBusinessDmn.Instance;

             MedicarePrescriptionBusiData medicData = new MedicarePrescriptionBusiData();
            bool isCurPsychiatry = ConsultBusinessDmn.Instance.IsCurPsychiatry;
            // Only one field changes here: psychiatry sets subBusiType to 4, otherwise busiType
            // becomes 1. The other field keeps the value base.BuildReq gave it.
            if (isCurPsychiatry)
            {
                consultJsonReq.subBusiType = 4;
               
            }
            else
            {
              
                consultJsonReq.busiType = 1;
               
            }
            if( medicarePrescriptionBusinessDmn.data!=null){
                JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug> data = medicarePrescriptionBusinessDmn.data;
             
                medicData.caseInfo = data.caseInfo;
                // The second argument is the custMonth value of the new object.
                medicData.custMonth = NumberConvertHelper.StringToDouble(UserInfoDmn.Instance.AgeMonth, medicData.custMonth);
                medicData.wxDiags = data.wxDiags;
                medicData.desc = data.desc;
                // Each flag counts as set only when it equals 1, then its free text is used. Any
                // other value becomes "无" (none). The flags below map likewise to yes/no or
                // abnormal/normal.
                medicData.ADRs = data.ADRs == 1 ? data.ADRsTxt : "无";
            
                medicData.allergy = data.allergy == 1 ? data.allergyTxt : "无";
             
                medicData.history = data.history == 1 ? data.historyTxt : "无";
                medicData.isUsed = data.isUsed == 1 ? "是" : "否";
                medicData.kidney = data.kidney == 1 ? "异常" : "正常";
                medicData.liver = data.liver == 1 ? "异常" : "正常";
                // Pregnancy status needs pregnant == 1 and a pregnantType of 1 (pregnant), 2
                // (preparing) or 3 (breastfeeding). Every other combination gives "无".
                if (data.pregnant == 1)
                {
                    if (data.pregnantType == 1)
                    {
                        medicData.pregnant = "怀孕";

                    }
                    else if (data.pregnantType == 2)
                    {
                        medicData.pregnant = "备孕";
                    }
                    else if (data.pregnantType == 3)
                    {
                        medicData.pregnant = "哺乳";
                    }
                    else {
                        medicData.pregnant = "无";
                    }
                }
                else {
                    medicData.pregnant = "无";
                }
            }
            consultJsonReq.busiData = medicData;
        }

    }
}
