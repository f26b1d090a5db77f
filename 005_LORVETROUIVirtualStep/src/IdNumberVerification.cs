/*
 * Asks the user to re-enter the trailing characters of an ID number and compares them with the
 * value stored in the flow. The window is shown modelessly, and its completion and cancel events
 * decide whether the flow advances or goes back. A missing ID makes the step go back before the
 * window opens.
 */
using System;
using System.Linq;
using System.Windows;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Common;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.View.Views.AllMedicalInsurance.HuNanMedicalInsurance;
namespace LORVETRO.UI.VirtualStep
{
   /// <summary>
   /// 身份证输入
   /// </summary>
   public class IdNumberVerification : StepNodeBase
   {
      public int Size
      {
         get {
            // Defaults to 6 characters; a resource that is not an int also falls back to 6 through
            // the catch.
            int size = 6;
            try
            {
               object res = GetFlowResource("IdNumberVerificationSize");
               if (res != null)
               {
                  size = (int)res;
               }
            }
            catch (Exception) { }
            return size;
         }

      }

      public string VerificationText
      {
         get
         {
            string verificationText = null;
            try
            {
               object res = GetFlowResource("IdNumberVerificationText");
               if (res != null)
               {
                  verificationText = res.ToString();
               }
               // Keeps the last Size characters; for example, an 18-character ID with Size 6
               // yields characters 13 to 18. A missing resource makes Substring throw on null, so
               // the getter returns null. A text shorter than Size also throws and is returned
               // whole.
               verificationText = verificationText.Substring(verificationText.Length - Size, Size);
            }
            catch (Exception) { }
            return verificationText;
         }
      }
      
      IdVerificationWindow window;
      public override void InitResource()
      {
         base.InitResource();
         // Errors while creating the window are shown as a prompt and send the flow back.
         try
         {
            if (string.IsNullOrEmpty(VerificationText))
            {
               PromptWindow4.Instance2.SetPromptText( "身份证号不正确");
               OnBackRequest();
               return;
            }
            window = new IdVerificationWindow();
            window.OnComplete += OnComplete;
            window.OnCancle += OnCancle;
            window.Show();
         }
         catch (Exception e)
         {
            PromptWindow4.Instance2.SetPromptText("未知异常：" + e.Message);
            OnBackRequest();
         }
      }
      public override void ClearResource()
      {
         base.ClearResource();
         window?.Close();
      }

      private void OnComplete(object sender, System.Windows.RoutedEventArgs e)
      {
         InputCompleteArgs args = e as InputCompleteArgs;
         // The input must have exactly Size pieces. They are joined and compared
         // case-insensitively, so a trailing x matches X.
         if (args == null || args.InputTexts == null || args.InputTexts.Count != Size)
         {
            PromptWindow4.Instance2.SetPromptText("身份证号验证失败");
            OnBackRequest();
            return;
         }
         string text = string.Join("",args.InputTexts).ToUpper();
         if (!VerificationText.ToUpper().Equals(text))
         {
            PromptWindow4.Instance2.SetPromptText("身份证号验证失败");
            OnBackRequest();
            return;
         }
         OnNextRequest();
      }
      private void OnCancle(object sender, System.Windows.RoutedEventArgs e)
      {
         OnBackRequest();
      }
   }
}
