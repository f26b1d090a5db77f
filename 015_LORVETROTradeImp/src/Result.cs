/*
 * Response envelope, serialized as a DataContract, that carries a message, a result code string
 * and a typed payload as an IResponseEntry.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.Imp
{
    [DataContract]
    public class Result<T> : IResponseEntry
    {
        [DataMember]
        public string msg { get; set; }

        [DataMember]
        public string resultCode { get; set; }

        [DataMember]
        public T result { get; set; }
    }
}
