namespace SyreTia.DataDefine
{
    /// <summary>
    /// Declares a general clearing call and a separate clearing call for redirect mode.
    /// </summary>
    public interface IFTClear
    {
        void Clear();

        void AnyRedrectModeClear();
    }
}
