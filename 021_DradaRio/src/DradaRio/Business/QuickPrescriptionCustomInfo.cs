/*
 * Carries customer details as a data contract: custMonth as a double, string fields such as
 * history, allergy, liver, kidney, pregnant and desc, and a list of western-medicine diagnoses.
 * MedicarePrescriptionBusiData derives from it, so all of these members also appear in that
 * payload.
 */
using System.Collections.Generic;

namespace DradaRio.Business
{
	[System.Runtime.Serialization.DataContractAttribute()] 
    public class QuickPrescriptionCustomInfo
	{
		[System.Runtime.Serialization.DataMemberAttribute()]
        public double custMonth{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string isUsed{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string ADRs{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string history{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string allergy{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string liver{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string kidney{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string pregnant{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string desc{get;set;}

        /// <summary>
        /// 西医诊断
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<SyreTia.DataDefine.Entity.Diagnosis.WxDiagData> wxDiags
        {
            // Null unless set; each element is a diagnosis entry of the shared WxDiagData type.
            get;
            set;
        }
    }
}
