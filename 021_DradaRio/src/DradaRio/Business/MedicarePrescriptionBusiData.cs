/*
 * Adds a caseInfo member to the inherited customer info fields, and all of them serialize together
 * as one payload.
 */
namespace DradaRio.Business
{
	[System.Runtime.Serialization.DataContractAttribute()] 
    public class MedicarePrescriptionBusiData: QuickPrescriptionCustomInfo
	{
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CaseInfo caseInfo
        {
            get;
            set;
        }
	}

}
