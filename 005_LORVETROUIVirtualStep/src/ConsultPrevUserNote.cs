/*
 * Chooses which agreement or verification step follows before a consultation, then advances at
 * once. Mental-health business goes straight to real-name verification and also switches the
 * business type. Otherwise a QR scan is required when the store has real-name registration, is in
 * the abnormal pool, or is inside a limited consultation time window. The two contributing flags
 * are stored as flow resources for later steps.
 */
using SyreTia.Log;
using DradaRio.Business;
using DradaRio.Store;
using LORVETRO.UI.StepNode;
using System;

namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 检查会话前咨询
    /// </summary>
    public class ConsultPrevUserNote : StepNodeBase
    {
        /// <summary>
        /// 是否是精神病咨询
        /// </summary>
        public bool IsMentalBusiness
        {
            // A missing or non-boolean resource yields false.
            get
            {
                bool isMentalBusiness = false;
                try
                {
                    object res = GetFlowResource("IsMentalBusiness");
                    if (res != null)
                    {
                        isMentalBusiness = (bool)res;
                    }
                }
                catch (Exception) { }

                return isMentalBusiness;
            }
        }

        public override void InitResource()
        {
            base.InitResource();
            // Mental business takes precedence, so IsScanQrcode and the flow resources it sets are
            // skipped in that case.
            if (IsMentalBusiness)
            {
                PelveNo.Instance.WriteLog("精神病医生 直接走实名扫码");
                DradaRio.Business.ConsultBusinessDmn.Instance.BusinessType = JalriNix.EntryType.Mental_RealNameConsultDoctor;
                ConditionNextSkip = "实名认证";
            }
            else if (IsScanQrcode())
            {
                ConditionNextSkip = "用户协议3";
            }
            else
            {
                ConditionNextSkip = "用户协议4";
            }
            OnNextRequest();
        }

        /// <returns>True 是 / False 否</returns>
        public bool IsScanQrcode()
        {
            // Both flags are computed before the OR, so each is stored and logged even when the
            // other one already decides the result.
            var IsShowQrcode = this.IsShowQrcode(); //是否异常池的轮数 或 有效时间段
            var isRealNameRegister = StoreInfoDmn.Instance.IsRealNameRegister();    //门店是否开通实名 
            SetFlowResource("IsShowQrcode", IsShowQrcode);
            SetFlowResource("IsRealNameRegister", isRealNameRegister);
            PelveNo.Instance.WriteLog(string.Format("是否扫码 IsShowQrcode={0}", IsShowQrcode));
            PelveNo.Instance.WriteLog(string.Format("是否开启实名认证 isRealNameRegister={0}", isRealNameRegister));

            if (isRealNameRegister || IsShowQrcode)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 异常池
        /// </summary>
        public bool IsShowQrcode()
        {
            // Abnormal pool membership alone is enough; otherwise both the time-limit setting and
            // being inside the limited time must hold.
            if (StoreInfoDmn.Instance.IsInAbnormalPool)
            {
                return true;
            }

            return StoreInfoDmn.Instance.IsConsultTimeLimit && StoreInfoDmn.Instance.isInLimitTime();
        }

        public override void ClearResource()
        {
            base.ClearResource();
        }
    }
}
