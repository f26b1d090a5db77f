using GalaSoft.MvvmLight;

namespace LORVETRO.UI.View.ViewMode
{
    /// <summary>
    /// 国际处方（来华取药）。DrugsVM 在 IoC 中注册并以 ForeignPrescriptionVM 提供；
    /// 调用方未使用其任何成员。
    /// </summary>
    public class ForeignPrescriptionViewModel : ViewModelBase
    {
    }
}
