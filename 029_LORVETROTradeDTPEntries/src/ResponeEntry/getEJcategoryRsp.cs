/*
 * Types for a category-tree reply and a drug detail. getEJcategoryRsp holds an image prefix, a
 * list of SecondLevelDrugType parents and a right_category whose childs stay raw JSON until
 * RightChildsDic groups them into lists of ThreeLevelDrugType keyed by JSON property name.
 * DrugDetail, Spec, Goods and SpecOption nest a goods record with its option list, and DrugDetail
 * is the type DrugItem exposes.
 */
using LORVETRO.Trade.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Policy;

namespace LORVETRO.Trade.DTP.Entries.ResponeEntry
{
    [DataContract]
    public class getEJcategoryRsp
    {
        [DataMember]
        public string imgPrefix { set; get; }

        /// <summary>
        /// 左侧父级
        /// </summary>
        [DataMember]
        public List<SecondLevelDrugType> left_category;

        /// <summary>
        /// 右侧子类
        /// </summary>
        [DataMember]
        public right_category right_category;
        
    }

    /// <summary>
    /// 二级药品类型
    /// </summary>
    [DataContract]
    public class SecondLevelDrugType
    {
        [DataMember]
        public string id { set; get; }
        [DataMember]
        public string name { set; get; }
        [DataMember]
        public string thumb { set; get; }
        /// <summary>
        /// Without DataMember on a DataContract type, both serializers skip it; it keeps its empty
        /// default only when a constructor runs, as with Json.NET, because DataContractSerializer
        /// runs no initializers.
        /// </summary>
        public string remark { get; set; } = "";
        [DataMember]
        public int goods_num { set; get; }
    }

    [DataContract]
    public class right_category
    {
        [DataMember]
        public object childs { set; get; }

        /// <summary>
        ///  右侧子类
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, List<ThreeLevelDrugType>> RightChildsDic
        {
            get
            {
                var rs = new Dictionary<string, List<ThreeLevelDrugType>>();


                // Null, array or plain-value childs leave the dictionary empty.
                JObject jo = childs as JObject;
                if (jo != null)
                {
                    foreach (var kv in jo)
                    {
                        var key = kv.Key;
                        var jt_arr = kv.Value;

                        // Count() counts child tokens, so null values, empty arrays and plain
                        // values are skipped, e.g. {"12":[{"id":"5"},{"id":"6"}],"13":[]} yields
                        // only key "12" with two entries.
                        if (jt_arr != null && jt_arr.Count() > 0)
                        {
                            var lis = new List<ThreeLevelDrugType>();

                            // Each child token goes through its JSON text into a
                            // ThreeLevelDrugType.
                            foreach (var item in jt_arr.ToList())
                            {
                                var mm = JsonConvert.DeserializeObject<ThreeLevelDrugType>(item.ToString());
                                lis.Add(mm);
                            }

                            // Keys of a JObject are already unique, so this check only keeps Add
                            // from throwing on a repeated key.
                            if (!rs.ContainsKey(key))
                            {
                                rs.Add(key, lis);
                            }

                        }
                    }
                }
                // Rebuilt from childs on every read of the property.
                return rs;

            }
        }
    }

    /// <summary>
    /// 三级药品类型
    /// </summary>
    [DataContract]
    public class ThreeLevelDrugType
    {
        [DataMember]
        public int numbers { set; get; }
        [DataMember]
        public string id { set; get; }
        [DataMember]
        public string name { set; get; }
        [DataMember]
        public string thumb { set; get; }
        [DataMember]
        public string parentid { set; get; }
    }

    /// <summary>
    /// Detail wrapper: an image prefix plus a Spec, which pairs the Goods record with its
    /// SpecOption list.
    /// </summary>
    [DataContract]
    public class DrugDetail
    {
        [DataMember]
        public string imgPrefix { get; set; }
        [DataMember]
        public Spec spec { get; set; }
    }
    [DataContract]
    public class Spec
    {
        [DataMember]
        public Goods goods { get; set; }
        [DataMember]
        public List<SpecOption> specOption { get; set; }
    }
    [DataContract]
    public class Goods
    {
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string title { get; set; }
        [DataMember]
        public string thumb { get; set; }
        [DataMember]
        public string firm { get; set; }
        [DataMember]
        public string unit { get; set; }
        [DataMember]
        public string approval { get; set; }
        [DataMember]
        public int chufang { get; set; }
        [DataMember]
        public string usage_dosage { get; set; }

    }
    /// <summary>
    /// One purchasable option of a goods record; its prices are doubles, while model.marketprice in
    /// addOrderReq is a string, so values copied across need conversion.
    /// </summary>
    [DataContract]
    public class SpecOption
    {
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string goodsid { get; set; }
        [DataMember]
        public string title { get; set; }
        [DataMember]
        public string thumb { get; set; }
        [DataMember]
        public double productprice { get; set; }
        [DataMember]
        public double marketprice { get; set; }        
        [DataMember]
        public int stock { get; set; }

    }

}
