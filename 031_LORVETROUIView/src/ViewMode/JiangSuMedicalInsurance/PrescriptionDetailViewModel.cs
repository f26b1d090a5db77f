/*
 * Holds one bindable text value, the approval number, which starts empty and raises a
 * property-change notification each time it is set.
 */
using GalaSoft.MvvmLight;

namespace LORVETRO.UI.View.ViewMode.JiangSuMedicalInsurance
{
    public class PrescriptionDetailViewModel:ViewModelBase
    {
        /// <summary>
        /// 审批编号
        /// </summary>
        private string approvalNumber = "";
        /// <summary>
        /// 审批编号
        /// </summary>
        public string ApprovalNumber
        {
            get { return approvalNumber; }
            set 
            {
                approvalNumber = value;
                RaisePropertyChanged(() => ApprovalNumber);   
            }
        }
    }
}
