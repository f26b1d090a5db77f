/*
 * Status codes for a picture uploaded during a consult; the numbers 0 to 4 match UploadStatus's
 * constants.
 */
namespace LORVETRO.UI.View.Mode
{
    /// <summary>
    /// 咨询中上传图片的状态（PictureItem.Status）
    /// </summary>
    public enum PictureStatus
    {
        Default = 0,
        Uploaded = 1,
        Uploading = 2,
        Success = 3,
        Failed = 4
    }
}
