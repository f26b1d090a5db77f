/*
 * Carries a prescription check record: business id, code, url, accounts, and status and type
 * numbers, with the check kind in a public field.
 */
using SyreTia.DataDefine;

namespace LORVETRO.UI.View.Mode
{
    public class PrescriptionCheckData
    {
        public PrescriptionCheckType prescriptionCheckType;
        public long BusiId { get; set; }
        public string Code { get; set;  }
        public string Url { get; set;  } = "";
        public string Accounts { get; set; }
        public int PrescriptionStatus { get; set; } = -1;
        public int PrescriptionType { get; set; } = -1;

        public PrescriptionCheckData() { }

        /// <summary>
        /// This constructor leaves prescriptionCheckType at its enum default. The parameterless one
        /// keeps Url as "" and both numbers at -1.
        /// </summary>
        public PrescriptionCheckData(long busiId, string code, string url, string accounts, int prescriptionStatus, int prescriptionType  )
        {
            this.BusiId = busiId;
            this.Code = code;
            this.Url = url;
            this.Accounts = accounts;
            this.PrescriptionStatus = prescriptionStatus;
            this.PrescriptionType = prescriptionType;

        }
    }
}
