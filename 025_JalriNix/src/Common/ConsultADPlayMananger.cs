/*
 * Holds the one shared ad-playing state: the chosen player, the WPF controls it draws on, the play
 * flags and the picture-to-video pairs. The player is built lazily once ADHelper.AdList has
 * entries. It is SynchroPlayImp when some picture ad links to a video ad, otherwise
 * AsynchroPlayImp, and that choice then stays. The control setters may run before or after
 * creation, since stored controls are handed to a player made later and forwarded to one that
 * already exists.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JalriNix.Common
{
    public class ConsultADPlayMananger
    {
        private Image _bottomImage;
        private MediaElement _mediaElement;
        private FrameworkElement _frameElement;
        private IConsultADPlay consultADPlayer;

        /// <summary>
        /// 同步播放视频资源对，一般有两个，一个是图片，如果图片播放时，应该播放哪个视频，资源对象中有该视频
        /// </summary>
        public List<SynchroPlayAdRes> SynchroPlayList = new List<SynchroPlayAdRes>();

        public IConsultADPlay ConsultADPlayer
        {
            get
            {
                // When AdList is null or empty, no player is made and null is returned, so a later
                // access tries again.
                if (consultADPlayer == null)
                {
                    if (ADHelper.AdList?.Count > 0)
                    {
                        // Pairs are only built if none exist, so pairs from an earlier
                        // UpdateSynchroPlayList call are reused.
                        if (SynchroPlayList.Count == 0)
                        {
                            UpdateSynchroPlayList();
                        }
                        //存在同步播放广告视频就使用同步播放辅助类，否则使用异步
                        if (SynchroPlayList.Count > 0)
                        {
                            consultADPlayer = new SynchroPlayImp();
                        }
                        else
                            consultADPlayer = new AsynchroPlayImp();
                        consultADPlayer.SetImageObj(_bottomImage);
                        consultADPlayer.SetMediaElementObj(_mediaElement);
                        consultADPlayer.SetVideoAdParentControl(_frameElement);
                    }
                }
                return consultADPlayer;
            }
        }

        /// <summary>
        /// Read and written through PlayBaseImp properties, so every player instance shares these
        /// flags.
        /// </summary>
        public bool IsManualCloseAd { get; set; }

        public bool IsADPlay { get; set; }

        public double VideoPlayVolume
        {
            get { return _mediaElement.Volume; }
            set
            {
                // Positive volumes apply only while an ad plays and was not closed by hand, while
                // zero or below always mutes. For example, 0.7 after a manual close is ignored,
                // but 0 sets the volume to 0.
                if (value > 0)
                {
                    if (IsADPlay && !IsManualCloseAd)
                        _mediaElement.Volume = value;
                }
                else
                {
                    _mediaElement.Volume = 0;
                }
            }
        }

        private static ConsultADPlayMananger instance;
        private static readonly object SyncRoot = new object();

        public static ConsultADPlayMananger Instance

        {
            get
            {
                // Double-checked locking: the lock is taken only while instance is still null, and
                // the second check stops a second creation.
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                            instance = new ConsultADPlayMananger();
                    }
                }
                return instance;
            }
        }

        public void SetImageObj(System.Windows.Controls.Image image)
        {
            _bottomImage = image;
            if (consultADPlayer != null)
                consultADPlayer.SetImageObj(_bottomImage);
        }

        public void SetMediaElementObj(System.Windows.Controls.MediaElement mediaElement)
        {
            _mediaElement = mediaElement;
            if (consultADPlayer != null)
                consultADPlayer.SetMediaElementObj(_mediaElement);
        }

        public void SetVideoAdParentControl(FrameworkElement element)
        {
            _frameElement = element;
            if (consultADPlayer != null)
                consultADPlayer.SetVideoAdParentControl(_frameElement);
        }

        public void UpdateSynchroPlayList()
        {
            // Rebuilt from scratch on each call, so no pair from an older AdList remains.
            SynchroPlayList.Clear();
            //获取图片广告
            var imageAdList = ADHelper.AdList.FindAll(a => a.adMoudle == (int)AppEnums.AD_TYPE.Picture);
            if (imageAdList != null && imageAdList.Count > 0)
            {
                //获取视频广告
                var videoAdList = ADHelper.AdList.FindAll(a => a.adMoudle == (int)AppEnums.AD_TYPE.FloatIcon);
                if (videoAdList != null && videoAdList.Count > 0)
                {
                    foreach (var imageRes in imageAdList)
                    {
                        //找到图片绑定的视频
                        var videoRes = videoAdList.Find(a => a.adId == imageRes.linkAdId);
                        if (videoRes != null)
                        {
                            //保存到资源对象，图片+播放图片时需要播放的视频
                            var res = new SynchroPlayAdRes();
                            res.ImageRes = imageRes;
                            res.VideoRes = videoRes;

                            SynchroPlayList.Add(res);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 同步播放视频资源对，一般有两个，一个是图片，如果图片播放时，应该播放哪个视频，资源对象中有该视频
    /// </summary>
    public class SynchroPlayAdRes
    {
        /// <summary>
        /// 图片资源
        /// </summary>
        public ADInfoRes ImageRes { get; set; }

        /// <summary>
        /// 在播放图片的时候，怎么播放视频
        /// </summary>
        public ADInfoRes VideoRes { get; set; }
    }
}
