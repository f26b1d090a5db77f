/*
 * Holds the one flag that turns on the multi-doctor option, and raises a property-changed
 * notification on every set so that bound views pick up the new value.
 */
namespace JalriNix.ViewModel
{
    using GalaSoft.MvvmLight;

    public class ConsultDoctorInitData:ObservableObject
    {
        private bool isEnableMultiDoctor;
        /// <summary>
        /// 是否开启多医生选项
        /// </summary>
        public bool IsEnableMultiDoctor
        {
            get
            {
                return isEnableMultiDoctor;
            }
            set
            {
                isEnableMultiDoctor=value;
                RaisePropertyChanged(() => IsEnableMultiDoctor);
            }
        }
    }
}
