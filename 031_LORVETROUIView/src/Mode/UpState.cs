namespace LORVETRO.UI.View.Mode
{
    /// <summary>
    /// 图片上传的初始状态
    /// </summary>
    public enum UpState
    {
        Init = 0
    }
}
