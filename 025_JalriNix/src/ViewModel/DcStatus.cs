namespace JalriNix.ViewModel
{
    /// <summary>
    /// 医生在线状态（DoctorStatus.status / DoctorInfo.status）：0 在线，1 忙碌，2 离线
    /// </summary>
    public enum DcStatus
    {
        NotOnline = 2
    }
}
