using System.Windows;
using System.Windows.Controls;

namespace JalriNix.Common
{
    public interface IConsultADPlay
    {
        /// <summary>
        /// 播放广告
        /// </summary>
        bool PlayVideo();
        /// <summary>
        /// 停止播放
        /// </summary>
        void StopPlayVideo();

        /// <summary>
        /// 播放底部栏广告.  播放服务器广告
        /// 池化存储的底部栏
        /// </summary>
        bool PlayBottomAd();
        /// <summary>
        /// 停止播放底部栏广告
        /// </summary>
        void StopBottomAd();
        /// <summary>
        /// 清空广告统计
        /// </summary>
        void ClearAdStat();
        /// <summary>
        /// 保存广告统计
        /// </summary>
        void SaveAdStatisticsResult();
        /// <summary>
        /// 设置图片对象
        /// </summary>
        /// <param name="image"></param>
        void SetImageObj(System.Windows.Controls.Image image);
        /// <summary>
        /// 设置视频对象
        /// </summary>
        /// <param name="mediaElement"></param>
        void SetMediaElementObj(MediaElement mediaElement);
        /// <summary>
        /// 设置视频广告的父控件
        /// </summary>
        void SetVideoAdParentControl(FrameworkElement element);

    }
}
