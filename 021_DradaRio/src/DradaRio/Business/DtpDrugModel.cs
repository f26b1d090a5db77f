/*
 * Describes one drug entry as a data contract, with strings for its ID, name, maker, spec, picture
 * path, unit, approval number and dosage, an int count, an amount as a double, and an int otc
 * value. No member has an initializer, so unset strings serialize as null and numeric members as
 * zero.
 */
namespace DradaRio.Business
{
	[System.Runtime.Serialization.DataContractAttribute()] 
    public class DtpDrugModel
	{
		[System.Runtime.Serialization.DataMemberAttribute()]
        public string drug_id{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string drug_name{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string drug_compay{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public int drug_num{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string spec{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string pic_path{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public double drug_amt{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string drug_unit{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string appr_number{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public string dosage{get;set;}

		[System.Runtime.Serialization.DataMemberAttribute()]
        public int otc{get;set;}
    }
}
