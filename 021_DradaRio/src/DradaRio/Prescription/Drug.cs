/*
 * Holds one drug line of a prescription, marked for data-contract serialization.
 */
using System;
using System.Runtime.Serialization;


namespace DradaRio.Prescription
{
    [DataContract]
    public class Drug
    {
        /// <summary>
        /// The DataMember names map the properties to lower-camel keys. IsOtc, Dosage and DrugUnit
        /// have no DataMember, so DataContractSerializer skips them and only code sets them.
        /// </summary>
        [DataMember(Name = "drugId")]
        public long DrugId { get; set; }
        [DataMember(Name = "drugName")]
        public String DrugName { get; set; }
        [DataMember(Name = "num")]
        public double DrugNum { get; set; }
        public bool IsOtc { get; set; }
        [DataMember(Name = "apprNumber")]
        public string ApprNumber { get; set; }
        [DataMember(Name = "companyName")]
        public string CompanyName { get; set; }
        [DataMember(Name = "spec")]
        public String Spec { get; set; }
        public string Dosage { get; set; }
        public string DrugUnit { get; set; }
    }
}
