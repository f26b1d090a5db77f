namespace JalriNix
{
    public static class AppEnums
    {
        /// <summary>
        /// Ad module (ADInfoRes.adMoudle) of the ads played on the consultation screen: the image
        /// banner and the floating video.
        /// </summary>
        public enum AD_TYPE
        {
            Picture = 1,
            FloatIcon = 2,
        }
    }
}
