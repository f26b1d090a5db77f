namespace LLC
{
    /// <summary>
    /// 病历图片的上传状态（PictureItem.Status 的取值；Normal 与 UpState.Init 同值）
    /// </summary>
    public static class UploadStatus
    {
        public const int Normal = 0;
        public const int Capture = 1;
        public const int Upload = 2;
        public const int Done = 3;
        public const int Exception = 4;
    }
}
