/*
 * Common envelope for HTTP responses. Result holds msg and resultCode, Result<T> adds a typed
 * result payload, and Result<T, U> adds a second payload, resultObject. resultCode starts at -1,
 * so a new envelope counts as failed until it is set to 0.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;


namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // http通讯——返回结构
    [DataContract]
    public class Result : IResponseEntry
    {
        [DataMember]
        public string msg { get; set; }
        
        // 0成功 非0失败
        [DataMember]
        public int resultCode { get; set; } = -1;
        
    }


    // http通讯——返回结构
    [DataContract]
    public class Result<T>: Result
    {
        [DataMember]
        public T result { get; set; }
    }

    // http通讯——返回结构
    [DataContract]
    public class Result<T, U> : Result<T>
    {
        [DataMember]
        public U resultObject { get; set; }
    }
}
