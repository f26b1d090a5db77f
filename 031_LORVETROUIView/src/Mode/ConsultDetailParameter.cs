/*
 * Plain parameter carrier. StartTime and Code start as empty strings, while Duration stays null
 * until assigned.
 */
namespace LORVETRO.UI.View.Mode
{
    public class ConsultDetailParameter
    {
        public int EntryType { get; set; }
        public string StartTime { get; set; } = string.Empty;
        public long BusiID { get; set; }
        public string Code { get; set; } = string.Empty; //由于服务器返回数据为null
        public string Duration { get; set; }
        public long DoctorType { get; set; }
    }
}
