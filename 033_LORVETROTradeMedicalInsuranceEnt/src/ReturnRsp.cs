/*
 * Wraps a payload of any type T together with a ReturnCode, so one envelope serves every response
 * and marks it as an IResponseEntry.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.MedicalInsurance.Entries
{
    // 作业返回信息统一的格式
    [DataContract]
    public class ReturnRsp<T> : IResponseEntry
    {
        [DataMember]
        public ReturnCode returnCode
        { get; set; }

        [DataMember]
        public T data
        { get; set; }
    }
}
