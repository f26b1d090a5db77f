namespace LORVETRO.Trade.YiBaoService.Entries
{
    //{
    //    "presTypeCode": "2",
    //    "hospitalId": 100
    //}

    using System.Runtime.Serialization;

    [DataContract]
    public class GetYbHospitalPharmParam : TokenIdParam
    {

        /// <summary>
        /// 处方类型编码，2普通个体处方（省城医保普通门诊处方），3、普通个体特药处方（省城医保普通门诊特药处方），
        /// 4、普通慢特病处方（省城医保普通门诊慢特病处方）45门特，5个体门特外配处方（个体定点零售药店承接处方），
        /// 6互联网处方（个体定点零售药店承接处方) 7、处方外配（二三级定点医疗机构提供处方）
        ///
        /// 1省城医保门诊处方  2省城医保普通门诊处方(省城居民门特医保处方)  3省城医保普通门诊特药处方  4省城医保普通门诊慢特病处方
        /// </summary>
        [DataMember(Name = "presTypeCode")]
        public string presTypeCode { get; set; }

        /// <summary>
        /// 医院id
        /// </summary>
        [DataMember(Name = "hospitalId")]
        public int hospitalId { get; set; }
    }
}
