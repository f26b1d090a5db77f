/*
 * Builds the consultation request for the DravoVelRemoteBusinessDmn flow. The constructor copies
 * the patient's card number, name and weight into the shared UserInfoDmn. BuildReq then adds sex,
 * whole-year age and an optional IcpCode to a ConsultJsonReq<DravoVelData>.
 * DravoVelRemoteBusinessDmn.Instance must be filled before both run.
 */
using DradaRio;
using LORVETRO.Trade;
using LORVETRO.Trade.DTP.Entries;
using LORVETRO.Trade.Interface;
using DradaRio.Business;
using JalriNix;
using System;
using DradaRio.Store;
using SyreTia.Utility;
using System.Globalization;
using SyreTia.Reflex;
using DradaRio.User;

namespace BriviNex.Manager.BusiImpFile
{
    public class DravoVelRemoteBusiImp : DoctorBusiImp
    {
        public DravoVelRemoteBusiImp(EntryType busiType)
            : base(busiType)
        {
            // The request is only created when the base constructor left reqData null; BuildReq
            // casts it to ConsultJsonReq<DravoVelData>.
            if (reqData == null)
            {
                reqData = new ConsultJsonReq<DravoVelData>();
            }
            if (!string.IsNullOrEmpty(DravoVelRemoteBusinessDmn.Instance.CardNo))
            {
                // A card number in ID format is stored as an ID card with cardType 0; otherwise an
                // 11-character value is kept as a mobile number, and anything else is dropped.
                if (IDCardNoHelper.IsCorrectFormat(DravoVelRemoteBusinessDmn.Instance.CardNo))
                {
                    UserInfoDmn.Instance.cardType = 0;
                    UserInfoDmn.Instance.IDCardNo = DravoVelRemoteBusinessDmn.Instance.CardNo;
                }
                else if (DravoVelRemoteBusinessDmn.Instance.CardNo.Length == 11)
                {
                    UserInfoDmn.Instance.MobilePhoneNo = DravoVelRemoteBusinessDmn.Instance.CardNo;
                }
            }
            // Name and weight are copied even when empty, overwriting what UserInfoDmn held.
            UserInfoDmn.Instance.custName = DravoVelRemoteBusinessDmn.Instance.Name;
            UserInfoDmn.Instance.Weight = DravoVelRemoteBusinessDmn.Instance.Weight;
        }

        protected override void BuildReq()
        {
            base.BuildReq();
            ConsultJsonReq<DravoVelData> jsonReq = (ConsultJsonReq<DravoVelData>)reqData;
            jsonReq.busiData = new DravoVelData();
            //性别
            if (DravoVelRemoteBusinessDmn.Instance.Sex == "男")
            {
                InstanceAnalyze.Instance.SetInstance(reqData, "sex", "1");
            }
            else if (DravoVelRemoteBusinessDmn.Instance.Sex == "女")
            {
                InstanceAnalyze.Instance.SetInstance(reqData, "sex", "2");
            }
            if (!string.IsNullOrEmpty(DravoVelRemoteBusinessDmn.Instance.BirthDay))
            {
                try
                {
                    DateTime remoteDateTime = new DateTime();
                    // Age is measured against the cached remote time when available, else the
                    // local clock.
                    if (!StoreInfoDmn.Instance.GetCacheRemoteTime(ref remoteDateTime, 1, 10000))
                    {
                        remoteDateTime = DateTime.Now;
                    }
                    DateTimeFormatInfo info = new DateTimeFormatInfo();
                    info.ShortDatePattern = "yyyy-MM-dd";
                    // Integer division of months gives whole years: 30 months gives 2. Under 12
                    // months gives 0, so no age is sent. An unreadable birthday falls into the
                    // empty catch and also sends no age.
                    int age = AgeUtil.GetAgeMonth(Convert.ToDateTime(DravoVelRemoteBusinessDmn.Instance.BirthDay, info), remoteDateTime) / 12;
                    if (age > 0)
                    {
                        InstanceAnalyze.Instance.SetInstance(reqData, "age", age);
                    }
                }
                catch
                {
                }
            }

            if (!string.IsNullOrEmpty(DravoVelRemoteBusinessDmn.Instance.IcpCode))
            {
                jsonReq.busiData.icpcode = DravoVelRemoteBusinessDmn.Instance.IcpCode;
            }
        }
    }
}
