/*
 * Generic envelope pairing a typed data payload with msg and returnCode; a new instance's
 * returnCode is -1 until assigned.
 */
using System;
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.ResponeEntry
{
    [DataContract]
    public class ERPResult<T> : IResponseEntry
    {
        [DataMember]
        public T data { get; set; }
        [DataMember]
        public String msg { get; set; }
        [DataMember]
        public int returnCode { get; set; } = -1;
    }
}
