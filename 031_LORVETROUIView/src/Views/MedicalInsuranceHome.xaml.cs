/*
 * Start page for medical insurance. Each button sets a different branch condition and then
 * requests the next step.
 */
using SyreTia.Log;
using LORVETRO.Trade;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.StepNode;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// MedicalInsuranceHome.xaml 的交互逻辑
    /// </summary>
    public partial class MedicalInsuranceHome : StepNodeBase
    {
        public MedicalInsuranceHome()
        {
            InitializeComponent();


        }
        private void ShowPrompt(string promptStr)
        {
            // Shows the text with a single button in the shared PromptWindow4 instance, then asks
            // to go home without waiting.
            PromptWindow4.Instance.SetPromptText(promptStr,true,"确定");
            this.OnGoHomeRequest();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The condition is set before OnNextRequest, so the step flow takes this branch.
            ConditionNextSkip = "用户协议4";
            OnNextRequest();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ConditionNextSkip = "申领电子社保卡引导";
            OnNextRequest();

        }      
    }
}
