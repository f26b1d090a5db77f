/*
 * Picks the next branch: the compliance or non-compliance flow by login mode, overridden by the
 * already-valid-user branch when the user is valid, then advances.
 */
using LORVETRO.UI.StepNode;

namespace LORVETRO.UI.VirtualStep
{
   public class ComplianceVerifyStart : StepNodeBase
   {
      public override void InitResource()
      {
         base.InitResource();
         //根据不同的条件,检查不同的Node
         ConditionNextSkip = DradaRio.SysPara.ParasConditionContainer.Instance.IsNewUserLoginMode ? "合规流程" : "非合规流程";
         if (DradaRio.User.UserInfoDmn.Instance.IsValid)
         {
            ConditionNextSkip = "用户已有效";
         }
         OnNextRequest();
      }
   }
}
