namespace LORVETRO.Flow.FlowControl
{
    /// <summary>
    /// State of a server switch (k* config values); 0 is off.
    /// </summary>
    public enum EConfigStatus
    {
        Disable = 0,
    }
}
