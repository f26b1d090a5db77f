using GalaSoft.MvvmLight;

namespace JalriNix.ViewModel
{
    /// <summary>
    /// 购药流程VM
    /// </summary>
    public class BuyDrugControlVM : ViewModelBase
    {
    }
}
