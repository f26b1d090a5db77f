/*
 * Response rows for a user's registration records, each with its business id, store, creation
 * time, code and a list of RegisterRecordDrug entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——获取用户挂号记录列表
    [DataContract]
    public class GetRegisterRecordListRsp
    {
        [DataMember]
        public long id{ get; set;}
        [DataMember]
        public long businessId{ get; set;}
        [DataMember]
        public long storeId{ get; set;}
        [DataMember]
        public string storeName{ get; set;}
        [DataMember]
        public DateTime createTime{ get; set;}
        [DataMember]
        public string code{ get; set;}
        [DataMember]
        public List<RegisterRecordDrug> recommendDrugs{ get; set;}
    }

    [DataContract]
    public class RegisterRecordDrug
    {
        [DataMember]
        public long businessId{ get; set;}
        [DataMember]
        public string drugName{ get; set;}
        [DataMember]
        public string spec{ get; set;}
        /// <summary>
        /// otc is a byte here, unlike the int in RecommendDrug, so values outside 0 to 255 cannot
        /// be held.
        /// </summary>
        [DataMember]
        public byte otc{ get; set;}
        [DataMember]
        public double drugAmount{ get; set;}

    }
}
