namespace CommLib
{
    /// <summary>
    /// Ad module (ADInfoRes.adMoudle); 7 is the screensaver module Window1 and VideoWindow play.
    /// </summary>
    public enum EADType
    {
        EADType屏保视频 = 7,
    }
}
