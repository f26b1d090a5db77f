/*
 * Declares an internal subclass of Imp.TradeImpBase that adds nothing but an empty public
 * constructor.
 */
namespace LORVETRO.Trade.APPMWebServiceImp
{
    class APPMWebServiceImp : Imp.TradeImpBase
    {
        public APPMWebServiceImp()
        {

        }
    }

}
