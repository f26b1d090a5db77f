/*
 * Supplies the shared parts of the ad players: the controls to draw on, per-player play counts, a
 * static lock around ADHelper.AdList, and the upload of counts. Subclasses override PlayVideo,
 * PlayBottomAd and the media and timer handlers; the defaults here return false or do nothing.
 * IsADPlay and IsManualCloseAd are stored in the ConsultADPlayMananger singleton. Clearing
 * IsADPlay in StopPlayVideo is therefore what makes a subclass's handlers ignore later media
 * events.
 */
using System;
using System.Collections.Generic;
using LORVETRO.Trade.APPMWebService.Entries;
using SyreTia.Log;
using System.Windows.Controls;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;
using System.Threading.Tasks;

namespace JalriNix.Common
{
    public abstract class PlayBaseImp : IConsultADPlay
    {
        /// <summary>
        /// Play counts keyed by adId and groupId. Subclasses fill them and SaveAdStatisticsResult
        /// uploads them.
        /// </summary>
        protected List<APPMWebService.AdStatitem> adStatList = new List<APPMWebService.AdStatitem>();
        /// <summary>
        /// Static, so all player instances coordinate their reads of ADHelper.AdList through one
        /// lock.
        /// </summary>
        protected static ReaderWriterLockSlim ReadWriteLock = new ReaderWriterLockSlim();
        protected Image _bottomImage;
        protected MediaElement _mediaElement;
        protected DispatcherTimer bottomAdTimer = null;
        protected FrameworkElement _videoAdGrid;
        /// <summary>
        /// Result of the last finished upload. ClearAdStat only empties the counts when it is true.
        /// </summary>
        protected bool uploadAdStatSuccess;

        protected List<SynchroPlayAdRes> SynchroPlayList
        {
            get
            {
                return ConsultADPlayMananger.Instance.SynchroPlayList;
            }
        }
        public virtual bool PlayVideo()
        {
            return false;
        }

        public virtual void StopPlayVideo()
        {
            // Runs on the UI thread and waits, because the controls belong to that thread.
            // IsADPlay is cleared first so that later ended or failed events are ignored.
            DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
            {
                IsADPlay = false;

                if (_videoAdGrid != null)
                    _videoAdGrid.Visibility = Visibility.Hidden;
                try
                {
                    if (_mediaElement != null)
                    {
                        // Muted before stopping. AsynchroPlayImp.PlayVideo sets the volume back to
                        // 0.5 on its next start.
                        _mediaElement.Volume = 0;
                        _mediaElement.Stop();
                        PelveNo.Instance.WriteLog(this.GetType().ToString() + "   StopVideo 完成");
                    }
                }
                catch (Exception e)
                {
                    PelveNo.Instance.WriteLog(string.Format("关闭视频广告  异常 {0}", e));
                }

            }), DispatcherPriority.Normal);
        }

        public virtual bool PlayBottomAd()
        {
            return false;
        }

        public virtual void StopBottomAd()
        {
            // Also resets the manual-close flag, so VideoPlayVolume can again apply positive
            // values while an ad plays.
            IsManualCloseAd = false;
            bottomAdTimer?.Stop();
        }

        /// <summary>
        /// 保存广告统计数据,在离开导诊之前调用
        /// </summary>
        public virtual void SaveAdStatisticsResult()
        {
            //判断广告统计库有没有数据，有就执行广告统计
            if (adStatList.Count > 0)
            {
                foreach (var adStatitem in adStatList)
                {
                    App.OSSLog.Debug(string.Format("id:{0}group:{1} 播放了 {2} 次", adStatitem.adId, adStatitem.groupId, adStatitem.playNum));
                    PelveNo.Instance.WriteLog(string.Format("广告统计 id:{0}group:{1} 播放了 {2} 次", adStatitem.adId, adStatitem.groupId, adStatitem.playNum));
                    if (adStatitem.playNum > 100)//单位多次重复播放后（200次以上），会导致数据库中出现异常数据
                        adStatitem.playNum = 100;
                }
                // Counts above 100 were capped in place above. The web call runs on a background
                // task, so this method returns at once. AdStat returning 0 means success, and any
                // other value is logged as an error code.
                Task.Factory.StartNew(() =>
                {
                    var result = APPMWebService.GetInstance().AdStat(adStatList);
                    if (result != 0)
                    {
                        uploadAdStatSuccess = false;
                        App.OSSLog.Error(string.Format("提交广告失败，{0}", result));
                        PelveNo.Instance.WriteLog(string.Format("提交广告失败，{0}", result));
                    }
                    else
                    {
                        uploadAdStatSuccess = true;
                    }
                });
            }
        }

        public void SetImageObj(Image image)
        {
            if (image != null)
                _bottomImage = image;
        }

        public void SetMediaElementObj(MediaElement mediaElement)
        {
            if (mediaElement != null)
            {
                _mediaElement = mediaElement;

                // Routes this element's ended and failed events to this player's overrides.
                _mediaElement.MediaEnded += mediaElement_MediaEnded;
                _mediaElement.MediaFailed += mediaElement_MediaFailed;
            }
        }

        public void SetVideoAdParentControl(FrameworkElement element)
        {
            if (element != null)
                _videoAdGrid = element;
        }

        public bool IsManualCloseAd { get=> ConsultADPlayMananger.Instance.IsManualCloseAd; set=> ConsultADPlayMananger.Instance.IsManualCloseAd = value; }

        public bool IsADPlay { get=> ConsultADPlayMananger.Instance.IsADPlay; set=> ConsultADPlayMananger.Instance.IsADPlay = value; }

        public void ClearAdStat()
        {
            // Counts are kept while no upload has succeeded, so they can be sent again.
            if (uploadAdStatSuccess)
                adStatList.Clear();
        }

        protected void KDXFAdStatNMonitor(ADInfoRes currentAd)
        {
        }

        protected virtual void PlayBottomAdTick(object sender, EventArgs e)
        {
        }

        protected virtual void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
        }
        protected virtual void mediaElement_MediaFailed(object sender, RoutedEventArgs e)
        {
        }
    }
}
