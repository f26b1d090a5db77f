/*
 * Generic reply envelopes: ResponseBase<T> carries a string code and typed data, and Result<T>
 * adds a msg. All of their members are public fields, serialized under their own names.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.DTP.Entries
{
    [DataContract]
    public class ResponseBase<T> : IResponseEntry
    {
        [DataMember]
        public string code;

        [DataMember]
        public T data;
    }

    [DataContract]
    public class Result<T> : IResponseEntry
    {
        [DataMember]
        public string code;

        [DataMember]
        public T data;

        [DataMember]
        public string msg;
    }
}
