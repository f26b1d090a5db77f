/*
 * Looks up online doctors at an insurance-designated hospital for the current store. On success it
 * stores the resulting DoctorInfo and the lookup type in the flow and advances; on failure it
 * shows an error prompt and goes back. getDoctor builds the request from shared singletons (store,
 * prescription type, diagnosis codes, an optional title filter) plus the platform value read from
 * the flow. It returns 0 on success, -1 for a failed call or an exception, -2 when no account is
 * online and -3 when no hospital code came back.
 */
using DradaRio;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Prescription;
using DradaRio.Service;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.YiBaoService.Entries;
using LORVETRO.UI.StepNode;
using GalaSoft.MvvmLight.Messaging;
using JalriNix;
using System;

namespace LORVETRO.UI.VirtualStep
{
    public class IsHaveYibaoHospitalDoctor : StepNodeBase
    {
        private DoctorInfo doctor;

        /// <summary>
        /// 医生管理平台0：复方端 1：患者端.
        /// </summary>
        public int YiBaoDoctorPlatform 
        {
            get
            {
                // Stays 0 when the flow has no value or the stored object is not a boxed int; the
                // failed cast is swallowed.
                var ret = 0;
                try
                {
                    var objPlatform = GetFlowResource("YiBaoDoctorPlatform");
                    if (objPlatform != null)
                        ret = (int)objPlatform;
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }

        public override void InitResource()
        {
            string msg = null;
            // Any nonzero code fails the step. msg holds the service message or the text set for
            // -2 and -3, and stays null if an exception was thrown before the call returned.
            if (getDoctor(ref msg) != 0)
            {
                if (!string.IsNullOrEmpty(msg))
                {
                    Messenger.Default.Send("获取医生失败:" + msg, "ShowErrorPrompt");
                }
                else
                {
                    Messenger.Default.Send("获取医生失败，请重新扫码咨询。", "ShowErrorPrompt");
                }
                OnBackRequest();
                return;
            }
            // Both resources are set only on success, so later steps never see a partial lookup.
            SetFlowResource("DoctorInfo", doctor);
            SetFlowResource("ConsultSdkFindDoctorType", ConsultSdkFindDoctorType.YiBaoHospitalDoctor);

            OnNextRequest();
        }


        /// <summary>
        /// 获取医保定点医院在线医生
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        private int getDoctor(ref string errorMsg)
        {
            try
            {
                //===获取医生===
                getYibaoHospitalDoctorsParam reqParm = new getYibaoHospitalDoctorsParam();
                reqParm.online = 1;
                // long.Parse throws on a missing or non-numeric store id, and the catch turns that
                // into -1.
                reqParm.storeId = long.Parse(RequestCachData.Instance.storeID);
                // Only realPresType 1 maps to tcm 1; every other value sends 0.
                reqParm.tcm = PrescriptionData.Instance.realPresType == 1 ? 1 : 0;
                reqParm.platform = YiBaoDoctorPlatform;
                reqParm.diagCodeList = PrescriptionData.Instance.diagCodeList;
                // titleIds stays unset when the list is null or empty.
                if (DoctorDmn.Instance.professionalTitleIds?.Count > 0)
                {
                    reqParm.titleIds = DoctorDmn.Instance.professionalTitleIds;
                }
                //===end===

                LORVETRO.Trade.YiBaoService.Entries.Result<GetYibaoHospitalDoctorsData<DoctorInfo>> response = new LORVETRO.Trade.YiBaoService.Entries.Result<GetYibaoHospitalDoctorsData<DoctorInfo>>();
                int er = YiBaoService.Instance.CallService("GetYibaoHospitalDoctors", reqParm, ref response);
                // msg is copied before er is checked, so a failed call can still report the
                // service's own reason.
                errorMsg = response?.msg;
                if (er != 0)
                {
                    return -1;
                }

                // The code is written to the shared singleton before it is checked, so it is
                // overwritten (possibly with null) even when the step then fails.
                ConsultBusinessDmn.Instance.hospitalCode = response?.result?.fixmedinsCode;
                if (string.IsNullOrEmpty(ConsultBusinessDmn.Instance.hospitalCode))
                {
                    errorMsg = "没有获取到医生所属医院";
                    return -3;
                }

                doctor = new DoctorInfo();
                // account is one string built from the whole returned doctor list; an empty string
                // means no doctor is online.
                doctor.account = DradaRio.Service.APPMWebService.Instance.GetDoctorAccountStrByDoctorInfo(response.result?.doctors);

                if (string.IsNullOrEmpty(doctor.account))
                {
                    errorMsg = "没有医生在线";
                    return -2;
                }
                return 0;
            }
            catch (Exception err)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("d模式医生获取医生失败：", err);
            }
            return -1;
        }

    }
}
