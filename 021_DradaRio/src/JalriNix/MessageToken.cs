namespace JalriNix
{
    /// <summary>
    /// 消息令牌
    /// </summary>
    public enum MessageToken
    {
        /// <summary>
        /// 通知截屏
        /// </summary>
        ScreenShot,
        /// <summary>
        /// 通知上传身份证截屏
        /// </summary>
        IDCardScreenShot,
        /// <summary>
        /// 跳转到详情界面
        /// </summary>
        NaviToDetail,
        /// <summary>
        /// 跳转到缴费界面
        /// </summary>
        NaviToPay,
        /// <summary>
        /// 已经绑定成功
        /// </summary>
        BindCompleted,
        /// <summary>
        /// 跳转到相片查看界面
        /// </summary>
        NaviToRecipeDetail,
        /// <summary>
        /// 跳转到处方查对界面
        /// </summary>
        NaviToCheckRecipe,
        /// <summary>
        /// 通知PT1.0的药师已经推送药物信息
        /// </summary>
        PushDrugs,
        /// <summary>
        /// 通知上传身份证截屏
        /// </summary>
        UploadScreenShot,
        /// <summary>
        /// 通知PTP上传身份证截屏或发送视频帧数据
        /// </summary>
        NewUploadScreenShot,
        /// <summary>
        /// 跳转至处方照片查对界面
        /// </summary>
        PictureCheckRecipe,
        /// <summary>
        /// 跳转至会诊详情界面
        /// </summary>
        JumpToConsultDetail,

        ConsultOver,
        CaptureImageDone,
        FillPrescriptionPhone,
        KYXT_Prescript_Check,
        UPLOAD_PIC_RESULT,
    }
}
