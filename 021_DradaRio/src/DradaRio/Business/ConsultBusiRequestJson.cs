/*
 * Carries one department ID as a data-contract request body, serialized under the member name
 * dept_id.
 */
namespace DradaRio.Business
{
    [System.Runtime.Serialization.DataContractAttribute()] 
    public class ConsultBusiRequestJson
	{
        /// <summary>
        /// 否 儿科问诊指定的科室ID
        /// </summary>
       [System.Runtime.Serialization.DataMemberAttribute()]
        public long dept_id
        {
            get;
            set;
        }
    }
}
