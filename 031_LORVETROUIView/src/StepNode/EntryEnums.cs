namespace LORVETRO.UI.StepNode
{
    /// <summary>
    /// 业务入口相关枚举
    /// </summary>
    public class EntryEnums
    {
        /// <summary>
        /// 处方（咨询）渠道类型，即扫码数据的 consultType
        /// </summary>
        public enum ChannelTypeEnum
        {
            /// <summary>
            /// 中药处方（QuickPrescriptionData：consultType 5 为中药）
            /// </summary>
            ChineseMedicineRecipe = 5,
            /// <summary>
            /// 中气减肥
            /// </summary>
            TCMJJ = 7,
        }

        /// <summary>
        /// 医生状态（0 在线，1 忙碌，2 离线）
        /// </summary>
        public enum DoctorStatusEnum
        {
            /// <summary>
            /// 不在岗
            /// </summary>
            InExchange = 2,
        }

        /// <summary>
        /// 流程资源 dept_selectId：大于 0 时按医生所在科室咨询
        /// </summary>
        public enum WhichDepartmentEnum
        {
            /// <summary>
            /// 慢病复诊
            /// </summary>
            REDIAGNOSIS = 1,
        }
    }
}
