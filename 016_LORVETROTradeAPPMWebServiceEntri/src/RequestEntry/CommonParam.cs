/*
 * Base request that stamps each new request with the version, flavor, service id and machine id
 * from the shared RequestCachData instance, and sets the OS name to a fixed value; subclasses send
 * these fields with their own.
 */
using System;
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;
namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class CommonParam: IRequestEntry
    {
        [DataMember]
        public string flavor__ { get; set; }

        [DataMember]
        public string ver__ { get; set; }
        [DataMember]
        public string macId__ { get; set; }
        [DataMember]
        public string os__ { get; set; } = "Windows";
        [DataMember]
        public string serviceId__ { get; set; }
        public CommonParam()
        {
            // Fields are copied in order, so an exception partway through leaves the earlier ones
            // set and the later ones null. The message is printed and not rethrown.
            try
            {
                this.ver__ = RequestCachData.Instance.version;
                this.flavor__ = RequestCachData.Instance.flavor;
                this.serviceId__ = RequestCachData.Instance.serviceId;

                this.macId__ = RequestCachData.Instance.MacId;
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
    }
}
