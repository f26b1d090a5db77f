/*
 * Second-level doctor type values; only 4 is defined here.
 */
namespace JalriNix.Control.AddDoctorEvaluationControl
{
    /// <summary>
    /// 二级医生类型（ConsultBusinessDmn.subBusiType）
    /// </summary>
    public enum SubBusinessType
    {
        专业科 = 4
    }
}
