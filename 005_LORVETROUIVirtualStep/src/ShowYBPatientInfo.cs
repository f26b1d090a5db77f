/*
 * Shows the waiting patient's details from the PatientInfo flow resource in a modal window,
 * advancing on confirm and going back otherwise.
 */
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance;
using System;
using System.Windows;
using LORVETRO.UI.View.Common;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.View.Views.AllMedicalInsurance.HuNanMedicalInsurance;

namespace LORVETRO.UI.VirtualStep
{
   public class ShowYBPatientInfo : StepNodeBase
   {
      public WaitConsultPatientModel PatientInfo
      {
         get
         {
            WaitConsultPatientModel patient = null;
            try
            {
               // A missing resource, or one of another type, yields null, which is passed to the
               // window as-is.
               object res = GetFlowResource("PatientInfo");
               if (res != null)
               {
                  patient = res as WaitConsultPatientModel;
               }
            }
            catch (Exception) { }
            return patient;
         }
      }

      PatientInfoWindow window;
      public override void InitResource()
      {
         base.InitResource();
         // Any exception while creating or showing the window is reported in a prompt and sends
         // the flow back.
         try
         {
            window = new PatientInfoWindow(PatientInfo);
            if (window.ShowDialog() == true)
            {
               //确定
               OnNextRequest();
            }
            else
            {
               OnBackRequest();
            }
         }
         catch (Exception e)
         {
            PromptWindow4.Instance2.SetPromptText("未知异常："+e.Message);
            OnBackRequest();
         }
      }

      /// <summary>
      /// Closes the window if the flow leaves this step while it is still shown.
      /// </summary>
      public override void ClearResource()
      {
         base.ClearResource();
         window?.Close();
      }
   }
}
