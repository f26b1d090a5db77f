namespace DradaRio.Doctor
{
    /// <summary>
    /// 医生推荐服务接口定义
    /// </summary>
    public enum DoctorServiceInterface
    {
        /// <summary>
        /// 3.1.2.	获取院内医生推荐列表
        /// </summary>
        YiBaoHospitalDoctor,

        /// <summary>
        /// 3.1.3.	通知报销 
        /// </summary>
        InsuranceDoctor,

        ApiDoctorService,
    }
}
