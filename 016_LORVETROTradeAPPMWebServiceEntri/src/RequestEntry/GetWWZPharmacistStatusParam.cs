/*
 * Pharmacist status request whose nullable zycf lets callers leave the flag unset.
 */
namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    public class GetWWZPharmacistStatusParam : TokenIdParam
    {
        public int? zycf { get; set; }
    }
}
