/*
 * Records which of two buttons was pressed by writing 1 or 0 to the shared
 * ConsultBusinessDmn.IsChineseDrugPres flag, then requests the next step, so the flag is already
 * set when that step runs.
 */
using DradaRio.Business;
using LORVETRO.UI.StepNode;
using System.Windows;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// ForeignPrescriptionHome.xaml 的交互逻辑
    /// </summary>
    public partial class ForeignPrescriptionHome : StepNodeBase
    {
        public ForeignPrescriptionHome()
        {
            InitializeComponent();
        }

        private void ChineseDrugBtn_Click(object sender, RoutedEventArgs e)
        {
            ConsultBusinessDmn.Instance.IsChineseDrugPres = 1;
            OnNextRequest();
        }

        private void WesternDrugBtn_Click(object sender, RoutedEventArgs e)
        {
            ConsultBusinessDmn.Instance.IsChineseDrugPres=0;
            OnNextRequest();
        }
    }
}
