namespace JalriNix.ViewModel
{
    /// <summary>
    /// GetDoctorVariable 的 type：要更新的医生变量（接诊量、评分）
    /// </summary>
    public enum UpdDoctorVarType
    {
        All = 0
    }
}
