/*
 * One row of the registration-record list.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——挂号记录列表数据类型
    [DataContract]
    public class RegistrationRecordItem
    {
        [DataMember]
        public long businessId{ get; set;}
        [DataMember]
        public long storeId{ get; set;}
        [DataMember]
        public string storeName{ get; set;} = "";
        [DataMember]
        public DateTime createTime{ get; set;}

        /// <summary>
        /// Not marked DataMember, so it never travels on the wire; it stays at -1 until code
        /// assigns it.
        /// </summary>
        public int rowIndex{ get; set;} = -1;
    }
}
