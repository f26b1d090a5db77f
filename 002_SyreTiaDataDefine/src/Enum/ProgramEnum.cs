/*
 * Integer-valued program codes; 0 means no consultation, and values skip from 2 to 7.
 */
namespace SyreTia.DataDefine.Enum
{
    public enum ProgramEnum
    {
        /// <summary>
        /// 未问诊
        /// </summary>
        WeiWenZhen = 0,
        MivaRix = 1,
        TelriFen = 2,
        SyneRel = 7,
        MelbeZa =8,
        Empty = 9
    }
}
