namespace JalriNix
{
    /// <summary>
    /// 匹配药师的方式
    /// </summary>
    public enum ConsultSdkFindDoctorType
    {
        /// <summary>
        /// 默认值
        /// </summary>
        None = -1,

        /// <summary>
        /// 匹配指定药师
        /// </summary>
        AppointedDoctor = 3,

        /// <summary>
        /// 匹配指定客服
        /// </summary>
        AppointedPharmacist = 4,

        /// <summary>
        /// 匹配一堆客服
        /// </summary>
        MultiplePharmacists = 7,

        /// <summary>
        /// 向所有人匹配客服
        /// </summary>
        MultipleDoctors = 9,

        /// <summary>
        /// 自动匹配视频咨询
        /// </summary>
        PCAutoPharmacist = 10007,

        Empty = 11,
        SystemAssignDoctor = 12,
        MultiDepartments = 13,
        ExpertlistPage = 14,
        verifyForConsult = 15,
        YiBaoHospitalDoctor = 16,
        CurrDoctorName = 17,
        Opened = 18,
    }
}
