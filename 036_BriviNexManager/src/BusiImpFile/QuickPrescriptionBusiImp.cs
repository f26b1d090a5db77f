/*
 * Builds a quick-prescription request for consult SDK type 9. It attaches the
 * QuickPrescriptionBusinessDmn custom info as busiData, then adds age, sex, weight and insurance
 * type from shared state when present.
 */
using LORVETRO.Trade.Interface;
using DradaRio.User;
using JalriNix;
using DradaRio;
using LORVETRO.Trade;
using LORVETRO.Trade.DTP.Entries;
using DradaRio.Business;
using SyreTia.Reflex;
using SyreTia.Log;
using System.Xml.Serialization;

namespace BriviNex.Manager.BusiImpFile
{
    public class QuickPrescriptionBusiImp:DoctorBusiImp
    {
        public QuickPrescriptionBusiImp(EntryType busiType)
            : base(busiType)
        {
            reqData = new ConsultJsonReq<QuickPrescriptionCustomInfo>();
        }
        protected override void BuildReq()
        {
            base.BuildReq();
            var customInfo = QuickPrescriptionBusinessDmn.Instance.CustomInfo; 
            var quickPresBusinessData = (ConsultJsonReq<QuickPrescriptionCustomInfo>)reqData;
            // Whatever CustomInfo holds, including null, becomes busiData.
            quickPresBusinessData.busiData = customInfo;
            quickPresBusinessData.subBusiType = ConsultBusinessDmn.Instance.subBusiType;
          

            // All optional fields share one try, so an exception stops the remaining ones and is
            // only logged.
            try
            {
                if (UserInfoDmn.Instance.Age > 0)
                {
                    // Age is sent as a float and only when positive.
                    InstanceAnalyze.Instance.SetInstance(reqData, "age", (object)(float)UserInfoDmn.Instance.Age);
                }
              
                // Only sex codes 1 and 2 are sent; 0 or any other value is left out.
                if (UserInfoDmn.Instance.Sex == 1 || UserInfoDmn.Instance.Sex == 2)
                {
                    InstanceAnalyze.Instance.SetInstance(reqData, "sex", (object)UserInfoDmn.Instance.Sex);
                }
                if (UserInfoDmn.Instance.Weight > 0)
                {
                    InstanceAnalyze.Instance.SetInstance(reqData, "weight", (object)UserInfoDmn.Instance.Weight);
                }

                // The insurance type is sent only when WechatCallBackData exists.
                if (QuickPrescriptionBusinessDmn.Instance.WechatCallBackData != null) {
                    InstanceAnalyze.Instance.SetInstance(reqData, "mInsuranceType", (object)QuickPrescriptionBusinessDmn.Instance.WechatCallBackData.mInsuranceType);
                }
            }
            catch (System.Exception ex)
            {
                PelveNo.Instance.WriteLog("QuickPrescriptionBusiImp BuildReq ", ex, PelveNoTypeEnum.RUN_LOG);
            }
        }

        public override int ConsultSDKType
        {
            get
            {
                return 9;
            }
        }
    }
}
