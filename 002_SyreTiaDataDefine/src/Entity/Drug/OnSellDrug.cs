/*
 * Defines data contracts for drugs in a purchase list (PcDrug) and for quick-prescription drug
 * entries, both with an attached WxWesternDosage. PcDrug exposes some values under two serialized
 * names: drugNum reads and writes Count, and DrugId reads and writes Id, so both names carry the
 * same value. OnSellId falls back to store or chain sell ids when it was never set.
 */
using System.Runtime.Serialization;
using SyreTia.DataDefine.Entity.Dosage;
namespace SyreTia.DataDefine.Entity.Drug
{
    #region PC购药列表
    /// <summary>
    /// 购药列表
    /// </summary>
    [DataContract]
    public class PcDrug
    {
        /// <summary>
        /// Zero means no on-sell id has been set, which triggers the fallback in the getter.
        /// </summary>
        private long onSellId;
        /// <summary>
        /// 上架ID
        /// </summary>
        [DataMember(Name = "onsellId")]
        public long OnSellId
        {
            get
            {
                // Example: onSellId 0, storeSellId 0, chainSellId 42 gives 42, and 42 is stored in
                // the field. After that, later changes to storeSellId or chainSellId no longer
                // affect the result.
                if (onSellId == 0)
                {
                    if (storeSellId != 0)
                    {
                        onSellId = storeSellId;
                    }
                    else if (chainSellId != 0)
                    {
                        onSellId = chainSellId;
                    }
                }
                return onSellId;
            }
            set { onSellId = value; }
        }

        /// <summary>
        /// 药品数量
        /// </summary>
        [DataMember(Name = "count")]
        public double Count { get; set; }
        /// <summary>
        /// 药品数量
        /// </summary>
        [DataMember]
        public double drugNum { get { return Count;} set { Count = value; } }
        /// <summary>
        /// 批次号
        /// </summary>
        [DataMember(Name = "batchNumbe")]
        public string BatchNumbe { get; set; }
        /// <summary>
        /// 剂量
        /// </summary>
        [DataMember]
        public string dosage { get; set; }
        /// <summary>
        /// 药品名称
        /// </summary>
        [DataMember(Name = "drugName")]
        public string DrugName { get; set; }
        /// <summary>
        /// 是否OTC
        /// </summary>
        [DataMember]
        public int otc { get; set; }
        /// <summary>
        /// 上架单元id
        /// </summary>
        [DataMember(Name = "drugId")]
        public string DrugId
        {
            // Both "drugId" and "id" are backed by Id, so when both appear in input, whichever is
            // assigned last wins.
            get { return Id; }
            set { Id = value; }
        }
        /// <summary>
        /// 药品id
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// 药品单位
        /// </summary>
        [DataMember(Name = "drugUnit")]
        public string DrugUnit { get; set; }

        /// <summary>
        /// Usage standard for this drug: route, single dose and frequency.
        /// </summary>
        [DataMember]
        public WxWesternDosage westernDosage { get; set; }
        /// <summary>
        /// 药店id
        /// </summary>
        [DataMember]
        public long storeSellId { get; set; }
        /// <summary>
        /// 药店对应的连锁店OnsellId
        /// </summary>
        [DataMember]
        public long chainSellId { get; set; }

        [DataMember]
        public string batch { get; set; }

        [DataMember]
        public string spec { get; set; }
        /// <summary>
        /// 用药备注
        /// </summary>
        [DataMember]
        public string drugNote { get; set; }
    }
    #endregion
    /// <summary>
    /// Quick-prescription entry in which every value is a string, including count and otc, unlike
    /// the numeric ones in PcDrug.
    /// </summary>
    [DataContract]
    public class QuickPrescriptionDrug
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string commonName { get; set; }

        [DataMember]
        public string count { get; set; }

        [DataMember]
        public string drugUnit { get; set; }

        [DataMember]
        public string apprNumber { get; set; }

        [DataMember]
        public string dosage { get; set; }

        [DataMember]
        public string otc { get; set; }

        [DataMember]
        public string pictureUrl { get; set; }

        [DataMember]
        public string spec { get; set; }

        [DataMember]
        public WxWesternDosage westernDosage { get; set; }

        /// <summary>
        /// Has no DataMember, so unlike PcDrug's OnSellId it is neither serialized nor filled from
        /// input.
        /// </summary>
        public string onsellId { get; set; }

        [DataMember]
        public string cateId { get; set; }

        [DataMember]
        public string cateId1 { get; set; }

        [DataMember]
        public string inputShow { get; set; }



    }
}
