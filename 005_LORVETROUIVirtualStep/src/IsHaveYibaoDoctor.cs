/*
 * Looks up online medical-insurance doctors for the current consultation. On success it stores the
 * doctor list, a new DoctorInfo whose only set field is the combined account string, and the
 * verify-for-consult search type as flow resources, then advances. Any failure posts an error
 * prompt message and goes back. For the clinic D-mode entry, the request is built from shared
 * store, prescription and terminal data; otherwise it comes from the GetDoctorsReq flow resource.
 * Both paths fill in diagnosis codes, hospital id and version 2.
 */
using System;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using SyreTia.Log;
using DradaRio;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Prescription;
using DradaRio.Service;
using LORVETRO.Trade;
using LORVETRO.Trade.ReciveSerImp;
using LORVETRO.UI.StepNode;
using JalriNix;
using GalaSoft.MvvmLight.Messaging;
using LORVETRO.Trade.YiBaoService.Entries;

namespace LORVETRO.UI.VirtualStep
{
   /// <summary>
   /// 判断是否有湖南地区医保医生
   /// </summary>
   public class IsHaveYibaoDoctor : StepNodeBase
   {
      /// <summary>
      /// Set by getDoctor only on success and handed to later steps as the DoctorInfo resource.
      /// </summary>
      DoctorInfo doctor;
      public GetDoctorsReq Param
      {
         get
         {
            GetDoctorsReq param = null;
            try
            {
               object res = GetFlowResource("GetDoctorsReq");
               if (res != null)
               {
                  param = res as GetDoctorsReq;
               }
            }
            catch (Exception) { }
            return param;
         }
      }

      public override void InitResource()
      {
         string errorMsg = null;
         GetYibaoHospitalDoctorsData<DoctorInfo> data = new GetYibaoHospitalDoctorsData<DoctorInfo>();
         // result is 0 on success, the service's own code when the call fails, -2 when no doctor
         // is online, or -1 when an exception was caught.
         int result = getDoctor(ref data,ref errorMsg);
         if (result != 0)
         {
            // A specific message from the service or lookup is shown when available, otherwise a
            // generic retry prompt.
            if (!string.IsNullOrEmpty(errorMsg))
            {
               Messenger.Default.Send<string>("获取医生失败:" + errorMsg, "ShowErrorPrompt");
            }
            else
            {
               Messenger.Default.Send<string>("获取医生失败，请重新咨询。", "ShowErrorPrompt");
            }
            OnBackRequest();
            return;
         }

         SetFlowResource("DoctorStatuses", data?.doctors);
         SetFlowResource("DoctorInfo", doctor);
         SetFlowResource("ConsultSdkFindDoctorType", ConsultSdkFindDoctorType.verifyForConsult);
         OnNextRequest();
      }

      /// <summary>
      /// A missing request throws inside the try, so it ends as -1 with the exception logged.
      /// </summary>
      private int getDoctor(ref GetYibaoHospitalDoctorsData<DoctorInfo> data, ref string errorMsg)
      {
         try
         {
            GetDoctorsReq req = GenerateReq();
            if (req == null)
            {
               throw new Exception("没有参数!");
            }

            int result = YiBaoService.Instance.GetDocrotStatus<DoctorInfo>("getYibaoDoctors", req, ref data, ref errorMsg);
            if (result != 0)
            {
               return result;
            }

            // Base doctors replace the shared list only when the response contains some.
            if (data?.baseDoctors?.Count > 0)
                DoctorDmn.Instance.baseDoctors = data.baseDoctors;

            string accountStr = DradaRio.Service.APPMWebService.Instance.GetDoctorAccountStrByDoctorInfo(data?.doctors);
            // No account string means no usable online doctor; a message is filled in only if the
            // service gave none.
            if (string.IsNullOrEmpty(accountStr))
            {

               if (string.IsNullOrEmpty(errorMsg))
               {
                  errorMsg = "没有医生在线。";
               }
               return -2;
            }
            doctor = new DoctorInfo();
            doctor.account = accountStr;
            return 0;
         }
         catch (Exception e)
         {
            PelveNo.Instance.WriteLog("d模式医生获取医生失败：",e);
         }
         return -1;
      }

      private GetDoctorsReq GenerateReq(  )
      {
         GetDoctorsReq result = new GetDoctorsReq();

         if (ConsultBusinessDmn.Instance.BusinessType == EntryType.Clinic_DPConsultDoctor)
         {
            // 背景：诊所和药店输入处方详情信息，已经根据用药的先后顺序排序，本次需求是寻找处方中间的所选药品 type=0
            // 要求： type=0 先寻找用药配置以下用药的医生。（这个需求在研发这边生成语句就可以解决了），下一步输入扫码后，在筛选医生时添加传入的type字段为1，从药品对应的用药配置中寻找医生。
            result.type = 1;
            result.online = 1;
            result.storeId = long.Parse(LORVETRO.Trade.RequestCachData.Instance.storeID);
            // tcm is 1 only when realPresType is 1, otherwise 0.
            result.tcm = PrescriptionData.Instance.realPresType == 1 ? 1 : 0;
            if (DoctorDmn.Instance.professionalTitleIds?.Count > 0)
            {
               result.titleIds = DoctorDmn.Instance.professionalTitleIds;
            }
            result.diagCodeList = PrescriptionData.Instance.diagCodeList;

            int hospitalId = 0;
            // hospitalId is set only when the terminal data carries a value that parses as int;
            // for example, "12a" leaves it unset.
            if (!string.IsNullOrEmpty(ConsultBusinessDmn.Instance.yiBaoTerminalData?.hospitalId))
            {
               if (int.TryParse(ConsultBusinessDmn.Instance.yiBaoTerminalData?.hospitalId, out hospitalId))
               {
                  result.hospitalId = hospitalId.ToString();
               }
            }
            result.version = 2;
         }
         else
         {
            // Other entry types start from the GetDoctorsReq flow resource; when it is missing,
            // null is returned and getDoctor ends with -1.
            result = Param;
            if (result != null)
            {
               result.diagCodeList = PrescriptionData.Instance.diagCodeList;

               int hospitalId = 0;
               if (!string.IsNullOrEmpty(ConsultBusinessDmn.Instance.yiBaoTerminalData?.hospitalId))
               {
                  if (int.TryParse(ConsultBusinessDmn.Instance.yiBaoTerminalData?.hospitalId, out hospitalId))
                  {
                     result.hospitalId = hospitalId.ToString();
                  }
               }
               result.version = 2;
            }
         }

         return result;
      }

   }
}
