/*
 * Plays a synchronized ad list in which each entry pairs a video with a bottom banner image. One
 * shared index, currentSynIndex, chooses the entry for both. Video playback moves the index
 * forward on start, on end and on failure. A timer moves it forward for the banner only while no
 * video is playing. When the index wraps to 0, new ads are requested and the list is rebuilt under
 * the base class's read lock. Every ad shown is counted, either in a local statistics list or
 * through a monitoring call, depending on its source.
 */
using AdStatitem = JalriNix.APPMWebService.AdStatitem;
using SyreTia.Log;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Net.Cache;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace JalriNix.Common
{
    public class SynchroPlayImp : PlayBaseImp
    {

        /// <summary>
        /// Index of the next entry to play; it is shared by the video and banner paths. After a
        /// video starts it already points one past that video, so the failure handler steps back by
        /// one.
        /// </summary>
        private int currentSynIndex = 0;

        /// <summary>
        /// Starts the video at currentSynIndex, counts it, then moves the index on. For example,
        /// with 3 entries and index 2, entry 2 plays, the index reaches 3, wraps to 0, and a
        /// refresh is triggered. Returns false on an empty list, an out-of-range index, a missing
        /// video or any exception.
        /// </summary>
        public override bool PlayVideo()
        {
            try
            {
                if (SynchroPlayList.Count <= 0 || currentSynIndex >= SynchroPlayList.Count)
                {
                    PelveNo.Instance.WriteLog($"PlayVideo SynchroPlayList.Count <= 0 || currentSynIndex >= SynchroPlayList.Count currentSynIndex={currentSynIndex}");
                    return false;
                }
                ADInfoRes currentAd = SynchroPlayList[currentSynIndex]?.VideoRes;
                if (currentAd == null)
                {
                    PelveNo.Instance.WriteLog($"PlayVideo currentAd == null currentSynIndex={currentSynIndex}");
                    return false;
                }

                // The video area is made visible before playback, if needed.
                if (!_videoAdGrid.IsVisible)
                    _videoAdGrid.Visibility = Visibility.Visible;
                StatisticsPlayCount(currentAd);

                PelveNo.Instance.WriteLog($"{GetType()}" + $" currentSynIndex={currentSynIndex} " + " OpenVideo 开始");
                // IsADPlay is set before playback so the banner timer stops advancing and the end
                // and failure handlers act.
                IsADPlay = true;
                // The player is touched only on the UI thread; Invoke blocks until the source is
                // set and playback starts.
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    _mediaElement.Source = new Uri(currentAd.localPath, UriKind.RelativeOrAbsolute);
                    _mediaElement.Play();
                    _mediaElement.Volume = 0.5;
                }, DispatcherPriority.Normal);
                // Wrapping to 0 triggers a new video ad fetch and a rebuild of the list before the
                // next round.
                if (++currentSynIndex == SynchroPlayList.Count)
                {
                    currentSynIndex = 0;
                    ADHelper.GetVideoKDAD();
                    UpdateADList();
                }
                PelveNo.Instance.WriteLog($"{GetType()}" + $" currentSynIndex={currentSynIndex} " + " OpenVideo 完成");

            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("打开视频广告异常，ex.message=" + ex.Message);
                return false;
            }

            return true;
        }

        //广告中.... 给 _bottomImage 给值
        public override bool PlayBottomAd()
        {

            // Shows the banner of the entry at currentSynIndex, counts it, and starts a rotation
            // timer unless the list has only one entry.
            if (_bottomImage == null)
            {
                PelveNo.Instance.WriteLog($"PlayBottomAd _bottomImage == null currentSynIndex={currentSynIndex}");
                return false;
            }
            if (SynchroPlayList.Count <= 0 || currentSynIndex >= SynchroPlayList.Count)
            {
                PelveNo.Instance.WriteLog($"PlayBottomAd SynchroPlayList.Count <= 0 || currentSynIndex >= SynchroPlayList.Count currentSynIndex={currentSynIndex}");
                return false;
            }
            ADInfoRes currentAd = SynchroPlayList[currentSynIndex]?.ImageRes;
            if (currentAd == null)
            {
                PelveNo.Instance.WriteLog($"PlayBottomAd currentAd == null currentSynIndex={currentSynIndex}");
                return false;
            }
            PelveNo.Instance.WriteLog($"PlayBottomAd currentSynIndex={currentSynIndex}");
            StatisticsPlayCount(currentAd);
            // All three branches show the first picture; with an empty picPaths nothing is
            // assigned and the previous image stays.
            if (currentAd.picPaths.Count == 1)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable));
            }
            else if (currentAd.picPaths.Count == 2)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable));
            }
            else if (currentAd.picPaths.Count >= 3)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable));
            }

            if (SynchroPlayList.Count == 1)
            {
                PelveNo.Instance.WriteLog($"PlayBottomAd SynchroPlayList.Count == 1");
                return true;
            }

            //把定时器 PlayBottomAd
            bottomAdTimer = new DispatcherTimer();
            bottomAdTimer.Tick += new EventHandler(PlayBottomAdTick);
            bottomAdTimer.Interval = TimeSpan.FromSeconds(MainWindow.kBottomAdInterval);
            bottomAdTimer.Start();
            return true;
        }

        /// <summary>
        /// Rebuilds the synchronized list while holding the shared lock in read mode, and releases
        /// it in finally even if the rebuild throws.
        /// </summary>
        private void UpdateADList()
        {
            try
            {
                ReadWriteLock.EnterReadLock();
                ConsultADPlayMananger.Instance.UpdateSynchroPlayList();
            }
            finally
            {
                ReadWriteLock.ExitReadLock();
            }
        }

        //广告中.... 给 _bottomImage 给值
        protected override void PlayBottomAdTick(object sender, EventArgs e)
        {
            // While a video is playing, the banner follows the video handlers, so the timer does
            // nothing.
            if (IsADPlay)
                return;
            currentSynIndex++;
            // Wrapping to 0 triggers a new picture ad fetch and a list rebuild, as the video path
            // does for videos.
            if (currentSynIndex >= SynchroPlayList.Count)
            {
                currentSynIndex = 0;
                ADHelper.GetPictureKDAD();
                UpdateADList();
            }
            PalyNextBottomAd();
        }

        /// <summary>
        /// Shows and counts the banner of the entry at currentSynIndex. It checks only for an empty
        /// list and relies on callers to keep the index below Count.
        /// </summary>
        private void PalyNextBottomAd()
        {
            if (SynchroPlayList.Count <= 0)
            {
                PelveNo.Instance.WriteLog($"PalyNextBottomAd SynchroPlayList.Count <= 0 currentSynIndex={currentSynIndex}");
                return;
            }
            ADInfoRes currentAd = SynchroPlayList[currentSynIndex]?.ImageRes;
            if (currentAd == null)
            {
                PelveNo.Instance.WriteLog($"PalyNextBottomAd currentAd == null currentSynIndex={currentSynIndex}");
                return;
            }

            PelveNo.Instance.WriteLog($"PalyNextBottomAd currentSynIndex={currentSynIndex}");

            StatisticsPlayCount(currentAd);

            if (currentAd.picPaths.Count == 1)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable));
            }
            else if (currentAd.picPaths.Count == 2)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable));
            }
            else if (currentAd.picPaths.Count >= 3)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable));
            }
        }

        /// <summary>
        /// When a video ends, plays the entry at currentSynIndex, which PlayVideo or the previous
        /// call already advanced to. It then shows that entry's banner and moves the index on,
        /// wrapping and refreshing at the end. It does nothing when no ad video is active.
        /// </summary>
        protected override void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsADPlay)
                    return;
                if (SynchroPlayList.Count <= 0 || currentSynIndex >= SynchroPlayList.Count)
                {
                    PelveNo.Instance.WriteLog("PlayVideo SynchroPlayList.Count <= 0 || currentSynIndex >= SynchroPlayList.Count");
                    return;
                }
                ADInfoRes currentAd = SynchroPlayList[currentSynIndex]?.VideoRes;
                if (currentAd == null)
                {
                    PelveNo.Instance.WriteLog("mediaElement_MediaEnded currentAd == null");
                    return;
                }

                StatisticsPlayCount(currentAd);

                PelveNo.Instance.WriteLog(GetType() + "  mediaElement_MediaEnded  打开视频广告");
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    _mediaElement.Source = new Uri(currentAd.localPath, UriKind.RelativeOrAbsolute);
                    _mediaElement.Play();
                }, DispatcherPriority.Normal);
                // The banner is updated before the increment so it matches the video that just
                // started.
                PalyNextBottomAd();
                if (++currentSynIndex == SynchroPlayList.Count)
                {
                    currentSynIndex = 0;
                    ADHelper.GetVideoKDAD();
                    UpdateADList();
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex.Message ?? "");
            }
        }

        /// <summary>
        /// Ads with Source 0 are counted in adStatList by adId and groupId: the first play adds an
        /// item with playNum 1 and later plays increment it, so two plays give playNum 2. Every
        /// other source goes to KDXFAdStatNMonitor instead.
        /// </summary>
        private void StatisticsPlayCount(ADInfoRes currentAd)
        {
            if (currentAd.Source == 0)
            {
                AdStatitem exsitAdstat = adStatList.Find(a => (currentAd.adId == a.adId && currentAd.groupId == a.groupId));
                if (exsitAdstat == null)
                {
                    adStatList.Add(new AdStatitem() { adId = currentAd.adId, groupId = currentAd.groupId, playNum = 1 });
                }
                else
                    exsitAdstat.playNum++;
            }
            else
            {
                KDXFAdStatNMonitor(currentAd);
            }
        }

        /// <summary>
        /// Drops the video that failed and plays the next one. For example, with 3 entries, after
        /// entry 1 started the index is 2. On failure it goes back to 1, entry 1 is redownloaded
        /// and removed, and the old entry 2, now at index 1, plays. The index then reaches 2, which
        /// equals Count, so it wraps to 0 and triggers a refresh. Playback stops when the list
        /// becomes empty.
        /// </summary>
        protected override void mediaElement_MediaFailed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsADPlay)
                    return;
                // At index 0 nothing is removed, and entry 0 is played again.
                if (currentSynIndex > 0)
                {
                    ADHelper.ReDownload(SynchroPlayList[--currentSynIndex].VideoRes);
                    SynchroPlayList.RemoveAt(currentSynIndex);
                }
                if (SynchroPlayList.Count <= 0)
                {
                    PelveNo.Instance.WriteLog("mediaElement_MediaFailed SynchroPlayList.Count <= 0; StopVideo");
                    StopPlayVideo();
                    return;
                }
                ADInfoRes currentAd = SynchroPlayList[currentSynIndex]?.VideoRes;
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {

                    PelveNo.Instance.WriteLog(GetType() + "    mediaElement_MediaFailed  打开视频广告");
                    _mediaElement.Source = new Uri(currentAd.localPath, UriKind.RelativeOrAbsolute);
                    _mediaElement.Play();
                }, DispatcherPriority.Normal);
                PalyNextBottomAd();
                if (++currentSynIndex == SynchroPlayList.Count)
                {
                    currentSynIndex = 0;
                    ADHelper.GetVideoKDAD();
                    UpdateADList();
                }

            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex.Message ?? "");
            }
        }
    }
}
