/*
 * Request body for the doctor list call, with JSON keys fixed by JsonProperty. All values are
 * strings that default to empty, and MIN_ROWS and MAX_ROWS pick the row window, such as 0 and 100
 * in GetTibetanDoctors.
 */
using Newtonsoft.Json;

namespace JalriNix.BrameDex.Common
{
    public class DoctorListParam
    {
        /// <summary>
        /// 每页显示多少条
        /// </summary>
        [JsonProperty("MAX_ROWS")]
        public string MaxRows { get; set; } = "";
        /// <summary>
        /// 从哪条开始显示
        /// </summary>
        [JsonProperty("MIN_ROWS")]
        public string MinRows { get; set; } = "";

        [JsonProperty("SC")]
        public string SC { get; set; } = "";

        [JsonProperty("V_DEVICE_NUMBER")]
        public string VdeviceNumber { get; set; } = "";

        [JsonProperty("method")]
        public string Method { get; set; } = "";

        /// <summary>
        /// Sevice is still written under the JSON key "service".
        /// </summary>
        [JsonProperty("service")]
        public string Sevice { get; set; } = "";

    }
}
