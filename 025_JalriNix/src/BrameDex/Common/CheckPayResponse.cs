/*
 * Wraps a payment check reply: the result string and the record under payRec, which is null if
 * that key is absent.
 */
namespace JalriNix.BrameDex.Common
{
    public class CheckPayResponse
    {
        [Newtonsoft.Json.JsonProperty("result")]
        public string result;
        [Newtonsoft.Json.JsonProperty("payRec")]
        public CheckPayData PayRec;
    }

}
