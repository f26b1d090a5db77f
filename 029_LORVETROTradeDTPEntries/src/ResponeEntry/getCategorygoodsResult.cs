/*
 * Reply for a category goods query whose data stays untyped until it is turned into a typed
 * getCategorygoodsRsp on demand. The RightChildsDic getter walks the data JObject: the imgPrefix
 * key becomes the image prefix and the value of every other key is deserialized as a DrugItem. A
 * fresh result is built on every read of that property.
 */
using LORVETRO.Trade.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.ResponeEntry
{
    [DataContract]
    public class getCategorygoodsResult : IResponseEntry
    { 
        public getCategorygoodsResult()
        { 
        }
        /// <summary>
        /// Public field, not a property; it is still serialized because it carries DataMember.
        /// </summary>
        [DataMember]
        public string code;
        [DataMember]
        public int total { set; get; }
        /// <summary>
        /// Declared as object so the raw JSON is kept; Json.NET stores a JObject here when the
        /// payload is a JSON object, which RightChildsDic relies on.
        /// </summary>
        [DataMember]
        public object data { set; get; }


        /// <summary>
        ///  右侧子类
        /// </summary>
        [JsonIgnore]
        public getCategorygoodsRsp RightChildsDic
        {
            get
            {
                getCategorygoodsRsp reg = new getCategorygoodsRsp();


                // If data is null, an array or a plain value, the cast yields null and an empty
                // result with a null imgPrefix is returned.
                JObject jo = data as JObject;
                if (jo != null)
                {
                    foreach (var kv in jo)
                    {
                        // Keys other than imgPrefix are item slots, e.g.
                        // {"imgPrefix":"p/","0":{...},"1":{...}} gives imgPrefix "p/" and two
                        // items in key order.
                        if (kv.Key != "imgPrefix")
                        {
                            var mm = JsonConvert.DeserializeObject<DrugItem>(kv.Value.ToString());
                            reg.items.Add(mm);
                        }
                        else
                        {
                            reg.imgPrefix = kv.Value.ToString();
                        }
                    }
                }
                return reg;

            }
        }
    }

    [DataContract]
    public class getCategorygoodsRsp
    {
        [DataMember]
        public string imgPrefix { set; get; }
        [DataMember]
        public List<DrugItem> items { set; get; } = new List<DrugItem>();
    }


    [DataContract]
    public class DrugItem
    {
        [DataMember]
        public string id { set; get; }
        [DataMember]
        public string title { set; get; }
        [DataMember]
        public string thumb { set; get; }
        [DataMember]
        public string firm { set; get; }
        [DataMember]
        public double productprice { set; get; }
        [DataMember]
        public int inventory { set; get; }
        [DataMember]
        public bool hasDrug { set; get; }
        [DataMember]
        public string specification { set; get; } = "";

        /// <summary>
        /// Lacks DataMember on a DataContract type, so both DataContractSerializer and Json.NET
        /// leave it out when serializing.
        /// </summary>
        public DrugDetail drugDetail { get; set; }
    }


}
