/*
 * Two prescription types with the fixed numeric values 0 and 1.
 */
namespace LORVETRO.UI.View.ViewModel
{
    /// <summary>
    /// 审方的处方类型（PrescriptionCheckData.PrescriptionType；1 为中成药处方）
    /// </summary>
    public enum AuditPrescriptionTypeEnum
    {
        TYPE_FUJI = 0,
        TYPE_ZHONGCHENGYAO = 1
    }
}
