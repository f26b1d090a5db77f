namespace SyreTia.DataDefine
{
    /// <summary>
    /// Exposes a readable and writable instance name string for implementers.
    /// </summary>
    public interface IFTInstance
    {
        string FTInstanceName { get; set; }
    }
}
