using JalriNix;
using System;

namespace LORVETRO.UI.View.Mode
{
    /// <summary>
    /// SDK 登陆参数
    /// </summary>
    public class ConsultSdkLoginParam
    {
        public EntryType BusinessTypeKey { get; set; }

        public string ServerIp { get; set; }

        public int ServerPort { get; set; }

        public string StoreName {get;set;}

        public string MacId { get; set; }

        public string StoreID { get; set; }

        /// <summary> 1一对一 2会诊医生 3远程诊疗师 </summary>
        public int FindDoctorType { get; set; }
        
        public string Accounts { get; set; }

        /// <summary> 医院Id </summary>
        public int HospitalId { get; set; }

        /// <summary> 是否开启处方审核 </summary>
        public int PrescriptionChecking { get; set; }

        /// <summary> 业务Id </summary>
        public int BusiId { get; set; }

        /// <summary> 入参Json</summary>
        public string JsonData { get; set; }

        /// <summary> 设备类型 </summary>
        public string DeviceType { get; set; }

        /// <summary>传Intptr的数据 </summary>
        public IntPtr IntptrData { get; set; }

        /// <summary> 是否打开心连心客户端 </summary>
        public bool IsOpenHeart { get; set; }
    }
}
