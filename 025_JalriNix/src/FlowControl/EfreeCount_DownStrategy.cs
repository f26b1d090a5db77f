namespace LORVETRO.Flow.FlowControl
{
    /// <summary>
    /// Idle countdown strategy (kFreeCountDownStrategy): 1 ends the program when the kiosk is idle.
    /// </summary>
    public enum EfreeCount_DownStrategy
    {
        StrategyShutdown = 1,
    }
}
