/*
 * Subclasses TradeImpBase and overrides InitReq only to delegate straight to base.InitReq.
 */
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.Imp;

namespace LORVETRO.Trade.DTPImp
{
    class DTPImp : TradeImpBase
    {
        public override void InitReq(IRequestEntry req)
        {
            base.InitReq(req);
        }

    }
}
