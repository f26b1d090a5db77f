/*
 * Marks the recipe-check business with consult SDK type 7. It keeps the BusinessBaseImp request
 * building unchanged.
 */
using DradaRio.Business;
using LORVETRO.Trade;
using LORVETRO.Trade.Interface;
using JalriNix;

namespace BriviNex.Manager.BusiImpFile
{
    public class RecipeCheckBusiImp : BusinessBaseImp
    {
        public RecipeCheckBusiImp(EntryType busiType)
            : base(busiType)
        {
        }

        public override int ConsultSDKType
        {
            get
            {
                return 7;
            }
        }
    }
}
