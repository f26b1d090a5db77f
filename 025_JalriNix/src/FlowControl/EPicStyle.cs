namespace LORVETRO.Flow.FlowControl
{
    /// <summary>
    /// Picture style (kPicStyle); the numbers are those AppDmn.InitPic and HomePage switch on.
    /// </summary>
    public enum EPicStyle
    {
        BaseStyle = 0,
        GEYao = 1,
        GAotang = 2,
    }
}
