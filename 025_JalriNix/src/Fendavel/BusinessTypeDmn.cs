using JalriNix;

namespace Fendavel.API.ConsultSDK
{
    /// <summary>
    /// 业务类型（与 ConsultBusinessDmn.BusinessKey 比较）
    /// </summary>
    public static class BusinessTypeDmn
    {
        /// <summary>
        /// 出院业务
        /// </summary>
        public const EntryType typeLeaveHospital = EntryType.LeaveHospital;
    }
}
