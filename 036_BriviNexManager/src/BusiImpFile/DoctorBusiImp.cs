/*
 * Keeps the base request building unchanged and only changes ConsultSDKType from 4 to 3.
 */
using DradaRio.Store;
using JalriNix;
using DradaRio.Business;
using DradaRio.User;
namespace BriviNex.Manager.BusiImpFile
{
    public class DoctorBusiImp : BusinessBaseImp
    {
        public DoctorBusiImp(JalriNix.EntryType busiType)
            : base(busiType)
        {
        }
        public override int ConsultSDKType
        {
            get { return 3; }
        }
    }
}
