using GalaSoft.MvvmLight;

namespace JalriNix.ViewModel
{
    /// <summary>
    /// 咨询详情VM
    /// </summary>
    public class ConsultDetailViewModel : ViewModelBase
    {
    }
}
