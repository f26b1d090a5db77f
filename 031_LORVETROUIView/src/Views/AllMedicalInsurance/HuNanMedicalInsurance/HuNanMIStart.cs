/*
 * Entry step of the flow: it puts shared settings into flow resources and domain singletons, then
 * advances at once with OnNextRequest.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using DradaRio.Doctor;
using DradaRio.Prescription;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.StepNode;

namespace LORVETRO.UI.View.Views.AllMedicalInsurance.HuNanMedicalInsurance
{
    public class HuNanMIStart : StepNodeBase
    {
        /// <summary>
        /// 初始化当前界面的Flow节点后,必要的资源
        /// </summary>
        public override void InitResource()
        {
            base.InitResource();
            // Stores a GetDoctorsReq under the flow key "GetDoctorsReq". Unlike the request in
            // DoctorsViewModel.GetDoctors, it sets no diagnosis codes, hospitalId or version.
            SetGetDoctorsReqToFlow();
            DradaRio.Doctor.DoctorListDmn.Instance.doctorServiceInterfaceEnum = DradaRio.Doctor.DoctorServiceInterface.ApiDoctorService;
            SetFlowResource("IsCanSystemAssignDoctor", 1);
            SetFlowResource("IdNumberVerificationSize", 6);

            #region 设置控费类型
            // The flow value "ControlCostType" is read with the current BusinessControlCostType
            // passed as the last argument, and the result is written back to the singleton.
            DradaRio.ControlCostDmn.Instance.BusinessControlCostType = LORVETRO.UI.View.Common.StepNodeUtil.GeIntFlowValue(this, "ControlCostType", DradaRio.ControlCostDmn.Instance.BusinessControlCostType);
            #endregion

            // 设置sdk找医生页面的返回按钮的返回动作是返回到上一页，而不是退到外面。
            SetFlowResource("ConsultSdkFindDoctorType",  JalriNix.ConsultSdkFindDoctorType.Opened);

            OnNextRequest();
        }

        private void SetGetDoctorsReqToFlow()
        {
            var req = new GetDoctorsReq();
            req.type = 1;
            req.online = 1;
            // long.Parse throws on a null or non-numeric storeID, and the exception leaves
            // InitResource before OnNextRequest.
            req.storeId = long.Parse(RequestCachData.Instance.storeID);
            req.tcm = PrescriptionData.Instance.realPresType == 1 ? 1 : 0;
            if (DoctorDmn.Instance.professionalTitleIds?.Count > 0)
            {
                req.titleIds = DoctorDmn.Instance.professionalTitleIds;
            }
            SetFlowResource("GetDoctorsReq", req);
        }
    }
}
