/*
 * Pass-through flow step that advances as soon as it is initialized.
 */
using LORVETRO.UI.StepNode;

namespace LORVETRO.UI.VirtualStep
{
   public class ConsultDoctorStart : StepNodeBase
   {
      public override void InitResource()
      {
         base.InitResource();
         OnNextRequest();
      }
   }
}
