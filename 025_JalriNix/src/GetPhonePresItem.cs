/*
 * Describes one consultation record as a data contract. Each [DataMember] property is read from or
 * written to the wire under its own C# name, so these camelCase names must match the service's
 * field names exactly. Times, age and the flag arrive as raw strings and are not parsed here.
 * drugName and drugs carry the medicine list in two separate forms.
 */
using SyreTia.DataDefine;
using LORVETRO.Trade.ReciveSerImp;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace JalriNix
{
    [DataContract]
    public class GetPhonePresItem
    {
        [DataMember]
        public string startTime { get; set; }

        [DataMember]
        public string endTime { get; set; }

        [DataMember]
        public string busiTime { get; set; }

        [DataMember]
        public string busiId { get; set; }

        /// <summary>
        /// 评分
        /// </summary>
        [DataMember]
        public int grade { get; set; }

        [DataMember]
        public string custAge { get; set; }

        [DataMember]
        public string custName { get; set; }

        /// <summary>
        /// custSex is an int while custAge is a string, so a missing sex deserializes as 0 and a
        /// missing age as null.
        /// </summary>
        [DataMember]
        public int custSex { get; set; }

        /// <summary>
        /// 标识，1是药师回复
        /// </summary>
        [DataMember]
        public string syptmFlag { get; set; }


        /// <summary>
        /// 症状诱因
        /// </summary>
        [DataMember]
        public string symptom { get; set; }

        /// <summary>
        /// 药师建议与医嘱
        /// </summary>
        [DataMember]
        public string pharmAdvice { get; set; }

        /// <summary>
        /// 回复
        /// </summary>
        [DataMember]
        public string pharmReply { get; set; }

        [DataMember]
        public string title { get; set; }

        [DataMember]
        public string pharmName { get; set; }

        [DataMember]
        public string pharmAcct { get; set; }

        [DataMember]
        public string dpmtName { get; set; }

        [DataMember]
        public string avatar { get; set; }
        /// <summary>
        /// 问诊单号
        /// </summary>
        [DataMember]
        public string code { get; set; }
        /// <summary>
        /// Both lists stay null when they are absent from the data, so readers must check before
        /// iterating.
        /// </summary>
        [DataMember]
        public List<string> drugName { get; set; }

        [DataMember]
        public List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.RecommendDrugInfoRes> drugs { get; set; }


    }

}
