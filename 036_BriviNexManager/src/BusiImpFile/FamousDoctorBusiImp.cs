/*
 * Famous-doctor request builder. The constructor creates the request and its FamousDoctorReq
 * busiData once. Each BuildReq copies TicketID from FamousDoctorBusiDmn into it after the common
 * fields.
 */
using System;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Store;
using DradaRio.User;
using JalriNix;
using System.Web.Script.Serialization;
namespace BriviNex.Manager.BusiImpFile
{
    /// <summary>
    /// 处理名医会诊业务;代替FamousDoctorBuyTickManageImp,FamousDoctorManageImp类
    /// </summary>
    public class FamousDoctorBusiImp : DoctorBusiImp
    {
        public FamousDoctorBusiImp(JalriNix.EntryType busiType)
            : base(busiType)
        {
            reqData = new ConsultJsonReq<FamousDoctorReq>();
            ((ConsultJsonReq<FamousDoctorReq>)reqData).busiData = new FamousDoctorReq();
        }

        protected override void BuildReq()
        {
            base.BuildReq();

            ((ConsultJsonReq<FamousDoctorReq>)reqData).busiData.TicketID = FamousDoctorBusiDmn.Instance.TicketID;
        }

        [Obsolete]
        public override string GetJsonStrOld()
        {
            // Unlike the base version, this ignores ftId and always returns an object holding only
            // ticketId, e.g. {"ticketId":"T1"}.
            JavaScriptSerializer javaSer = new JavaScriptSerializer();
            return javaSer.Serialize(new
            {
                ticketId = FamousDoctorBusiDmn.Instance.TicketID
            });
        }
    }
}
