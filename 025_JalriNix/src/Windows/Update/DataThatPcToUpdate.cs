using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;

namespace JalriNix.Windows.Update
{
    /// <summary>
    /// What the kiosk hands the updater in VersionInfo.json (read there as UpdateProgramArg).
    /// </summary>
    public class DataThatPcToUpdate
    {
        public Version version { get; set; }
    }
}
