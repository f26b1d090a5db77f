using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;
namespace LORVETRO.Trade.WeChatSer.Entries
{
    [DataContract]
    public class WeChatCreateQcCodeReq : IRequestEntry
    {
        public WeChatCreateQcCodeReq()
        {

        }
        public WeChatCreateQcCodeReq(string type, string source,
        string storeId, string mac, string update, string version)
        {
            this.type = type;
            this.storeId = storeId;
            this.source = source;
            this.mac = mac;
            this.update = update;
            this.version = version;
        }
        /*字段名	变量名	必填	类型	示例值	描述
        类型	type	是	string	1；1收银机获取微信二位码；0或者空:  其它渠道
        请求来源	source	是	string	1：POS; 3.微信;    4.个微 5.企微
        终端编号	storeId	是	string		
        mac地址	mac	是	string	00e0010000b2	
        需要升级	update	是	string	1:需要 0:不需要	
        版本号	version	是	string		*/


        [DataMember]
        public string type { get; set; } = "";
        [DataMember]
        public string source { get; set; } = "";
        [DataMember]
        public string storeId { get; set; } = "";
        [DataMember]
        public string mac { get; set; } = "";
        [DataMember]
        public string update { get; set; } = "";
        [DataMember]
        public string version { get; set; } = "";
    }
}
