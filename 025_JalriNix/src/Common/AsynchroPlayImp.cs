/*
 * Rotates video ads and bottom picture ads, each on its own, and counts every showing. PlayVideo
 * and PlayBottomAd filter ADHelper.AdList under the shared read lock, show the entry at the
 * current index and move the index on. After that, the MediaEnded and MediaFailed handlers keep
 * the video rotation going, and a DispatcherTimer tick does the same for pictures. Both indexes
 * point at the next ad to show. Reaching the end of a list wraps to zero and rebuilds that list
 * after an ADHelper refresh call.
 */
using SyreTia.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Cache;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;

namespace JalriNix.Common
{
    public class AsynchroPlayImp : PlayBaseImp
    {
        /// <summary>
        /// Video ads to rotate. FindAll returns a new list, so RemoveAt on it leaves
        /// ADHelper.AdList unchanged.
        /// </summary>
        protected List<ADInfoRes> adList = new List<ADInfoRes>();
        protected List<ADInfoRes> adBottomList = new List<ADInfoRes>();
        /// <summary>
        /// Position in adBottomList of the next picture to show, not the one currently on screen.
        /// </summary>
        protected int index = 0;
        /// <summary>
        /// Position in adList of the next video to start. The video playing sits just before it,
        /// which mediaElement_MediaFailed relies on.
        /// </summary>
        protected int playIndex = 0;

        public override bool PlayVideo()
        {
            // Both controls come from the setters in PlayBaseImp, and without them nothing can be
            // shown.
            if (_videoAdGrid == null || _mediaElement == null)
                return false;
            try
            {
                // The lock is static in PlayBaseImp, so every player instance shares this read
                // section. The early return below still releases it through finally.
                ReadWriteLock.EnterReadLock();

                //播放视频广告
                if (ADHelper.AdList == null || ADHelper.AdList.Count == 0)
                    return false;

                // Only video ads with a local file are kept, because that path becomes the
                // MediaElement source.
                adList = ADHelper.AdList.FindAll(a => a.adMoudle == (int)AppEnums.AD_TYPE.FloatIcon && !string.IsNullOrEmpty(a.localPath));
            }
            finally
            {
                ReadWriteLock.ExitReadLock();
            }

            try
            {
                if (adList.Count == 0)
                    return false;
                // The list may have shrunk since the last call; for example, playIndex 3 against a
                // new list of 2 restarts at 0.
                if (playIndex >= adList.Count)
                    playIndex = 0;
                if (!_videoAdGrid.IsVisible)
                    _videoAdGrid.Visibility = Visibility.Visible;

                ADInfoRes currentAd = adList[playIndex];
                // Ads with Source 0 are counted locally per adId and groupId pair: a new pair
                // starts at 1 and a repeat adds 1. Other sources go to KDXFAdStatNMonitor instead.
                if (currentAd.Source == 0)
                {
                    //记录播放过的广告
                    var adStatitem = adStatList.Find(a => currentAd.adId == a.adId && currentAd.groupId == a.groupId);
                    if (adStatitem == null)
                    {
                        adStatList.Add(new APPMWebService.AdStatitem()
                        {
                            adId = currentAd.adId,
                            groupId = currentAd.groupId,
                            playNum = 1
                        });
                    }
                    else
                        adStatitem.playNum++;
                }
                else
                {
                    KDXFAdStatNMonitor(currentAd);
                }

                // Set before playback so the ended and failed handlers act on events from this
                // run. StopPlayVideo clears it again.
                IsADPlay = true;
                //播放当前广告
                DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
                {
                    // Invoke runs this on the UI thread and waits for it, so the index update
                    // below only happens after the source is set.
                    _mediaElement.Source = new Uri(currentAd.localPath, UriKind.RelativeOrAbsolute);
                    _mediaElement.Play();
                    _mediaElement.Volume = 0.5; //默认不是静音视频，广告引导页面为了实现录像功能，使用全静音视频，这儿要还原。
                }), DispatcherPriority.Normal);

                //索引后移
                if (++playIndex == adList.Count)
                {
                    //列表被整个播放完，就刷新列表
                    playIndex = 0;
                    // After the last video in the list starts, the index restarts and the list is
                    // rebuilt with the same filter after GetVideoKDAD.
                    ADHelper.GetVideoKDAD();
                    adList = ADHelper.AdList.FindAll(a => a.adMoudle == (int)AppEnums.AD_TYPE.FloatIcon && !string.IsNullOrEmpty(a.localPath));
                }
                PelveNo.Instance.WriteLog(this.GetType().ToString() + "   OpenVideo 完成");
            }
            catch (Exception ex)
            {
                // Any exception while choosing or starting the ad is logged and reported to the
                // caller as false.
                PelveNo.Instance.WriteLog("打开视频广告异常，ex.message=" + ex.Message);
                return false;
            }

            return true;
        }

        public override bool PlayBottomAd()
        {
            // Needs the image control passed in through SetImageObj.
            if (_bottomImage == null)
                return false;
            try
            {
                ReadWriteLock.EnterReadLock();

                //播放图片广告
                if (ADHelper.AdList == null || ADHelper.AdList.Count == 0)
                    return false;

                // Picture ads are not filtered on localPath, since their images load from
                // picPaths.
                adBottomList = ADHelper.AdList.FindAll(a => a.adMoudle == (int)AppEnums.AD_TYPE.Picture);

            }
            finally
            {
                ReadWriteLock.ExitReadLock();
            }

            if (adBottomList == null || adBottomList.Count == 0)
                return false;
            // Wraps a stale index back to the first picture when the list has shrunk.
            if (index >= adBottomList.Count)
                index = 0;
            ADInfoRes currentAd = adBottomList[index];
            if (currentAd.Source == 0)
            {
                var adStatitem = adStatList.Find(a => currentAd.adId == a.adId && currentAd.groupId == a.groupId);
                if (adStatitem == null)
                {
                    adStatList.Add(new APPMWebService.AdStatitem()
                    {
                        adId = currentAd.adId,
                        groupId = currentAd.groupId,
                        playNum = 1
                    });
                }
                else
                    adStatitem.playNum++;
            }
            else
                KDXFAdStatNMonitor(currentAd);

            // Every branch shows the first path. With no paths, no branch runs and the image keeps
            // its previous source.
            if (currentAd.picPaths.Count == 1)
            {
                // CacheIfAvailable lets the image come from the cache when a copy is already
                // there.
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(System.Net.Cache.RequestCacheLevel.CacheIfAvailable));
            }
            else if (currentAd.picPaths.Count == 2)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(System.Net.Cache.RequestCacheLevel.CacheIfAvailable));
            }
            else if (currentAd.picPaths.Count >= 3)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(System.Net.Cache.RequestCacheLevel.CacheIfAvailable));
            }
            // A single picture stays on screen with no timer, so it is counted once and index does
            // not move.
            if (adBottomList.Count == 1)
                return true;

            // index now names the picture the first tick will show. Wrapping refreshes the picture
            // ads and rebuilds the list.
            if (++index == adBottomList.Count)
            {
                index = 0;
                ADHelper.GetPictureKDAD();
                adBottomList = ADHelper.AdList.FindAll(a => a.adMoudle == (int)AppEnums.AD_TYPE.Picture);
            }
            // The timer raises PlayBottomAdTick every MainWindow.kBottomAdInterval seconds until
            // StopBottomAd stops bottomAdTimer.
            bottomAdTimer = new DispatcherTimer();
            bottomAdTimer.Tick += PlayBottomAdTick;
            bottomAdTimer.Interval = TimeSpan.FromSeconds(MainWindow.kBottomAdInterval);
            bottomAdTimer.Start();
            return true;
        }

        protected override void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsADPlay) //手动关闭广告后，提前进入“业务办理区”后，ended事件必然会被触发，直接返回
                    return;
                // playIndex already names the next video, so this starts and counts the following
                // ad. For example, with 3 ads, after PlayVideo showed index 0 this plays index 1.
                ADInfoRes currentAd = adList[playIndex];
                if (currentAd.Source == 0)
                {
                    //将播放完成的视频广告记录到playlist中
                    var adStatitem = adStatList.Find(a => currentAd.adId == a.adId && currentAd.groupId == a.groupId);
                    if (adStatitem == null)
                    {
                        adStatList.Add(new APPMWebService.AdStatitem()
                        {
                            adId = currentAd.adId,
                            groupId = currentAd.groupId,
                            playNum = 1
                        });
                    }
                    else
                        adStatitem.playNum++;
                }
                else
                {
                    KDXFAdStatNMonitor(currentAd);
                }
                PelveNo.Instance.WriteLog(this.GetType().ToString() + "  mediaElement_MediaEnded  打开视频广告");
                // Volume is not touched here, so the 0.5 set by PlayVideo carries over to each
                // following video.
                DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
                {
                    //播放下一个视频
                    _mediaElement.Source = new Uri(currentAd.localPath, UriKind.RelativeOrAbsolute);
                    _mediaElement.Play();
                }), DispatcherPriority.Normal);

                //索引后移
                if (++playIndex == adList.Count)
                {
                    //列表被整个播放完，就刷新列表
                    playIndex = 0;
                    ADHelper.GetVideoKDAD();
                    adList = ADHelper.AdList.FindAll(a => a.adMoudle == (int)AppEnums.AD_TYPE.FloatIcon && !string.IsNullOrEmpty(a.localPath));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so this event then starts no further video.
                PelveNo.Instance.WriteLog(ex.Message ?? "");
                return;
            }
        }

        protected override void mediaElement_MediaFailed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsADPlay) //手动关闭广告后，提前进入“业务办理区”后，failed事件必然会被触发，直接返回
                    return;
                // The failed video is the one before playIndex, and a playIndex of 0 maps to the
                // last slot. Example with 3 ads and playIndex 2: entry 1 is handed to ReDownload
                // and removed, leaving 2 ads. Entry 1 (formerly 2) then starts, and playIndex
                // reaches 2, which wraps to 0 and refreshes the list.
                List<ADInfoRes> adList1 = adList;
                if (playIndex == 0)
                    playIndex = adList1.Count;
                ADHelper.ReDownload(adList1[--playIndex]);
                adList.RemoveAt(playIndex);
                // With no playable video left, playback stops and the video area is hidden.
                if (adList.Count <= 0)
                {
                    PelveNo.Instance.WriteLog("mediaElement_MediaFailed  StopVideo");
                   
                    StopPlayVideo();
                    return;
                }
                // Removing the last entry can leave playIndex past the end, so it wraps to the
                // first video.
                if (playIndex >= adList.Count)
                    playIndex = 0;
                DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
                {
                    //视频格式不支持，播放另一个视频
                    PelveNo.Instance.WriteLog(this.GetType().ToString() + "    mediaElement_MediaFailed  打开视频广告");
                    _mediaElement.Source = new Uri(adList[playIndex].localPath, UriKind.RelativeOrAbsolute);
                    _mediaElement.Play();
                }), DispatcherPriority.Normal);

                //索引后移
                if (++playIndex == adList.Count)
                {
                    //列表被整个播放完，就刷新列表
                    playIndex = 0;
                    ADHelper.GetVideoKDAD();
                    adList = ADHelper.AdList.FindAll(a => a.adMoudle == (int)AppEnums.AD_TYPE.FloatIcon && !string.IsNullOrEmpty(a.localPath));
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex.Message ?? "");
                return;
            }
        }

        protected override void PlayBottomAdTick(object sender, EventArgs e)
        {
            // Guards against an empty list, for example after a refresh found no picture ads.
            if (adBottomList.Count == 0)
                return;
            // The ad is captured before the index moves, so a refresh on wrap replaces the list
            // but not the picture about to be shown.
            ADInfoRes currentAd = adBottomList[index];
            //索引后移
            if (++index == adBottomList.Count)
            {
                index = 0;
                ADHelper.GetPictureKDAD();
                adBottomList = ADHelper.AdList.FindAll(a => a.adMoudle == (int)AppEnums.AD_TYPE.Picture);
            }
            // Counted the same way as in PlayBottomAd, by adId and groupId.
            if (currentAd.Source == 0)
            {
                var adStatitem = adStatList.Find(a => currentAd.adId == a.adId && currentAd.groupId == a.groupId);
                if (adStatitem == null)
                {
                    adStatList.Add(new APPMWebService.AdStatitem()
                    {
                        adId = currentAd.adId,
                        groupId = currentAd.groupId,
                        playNum = 1
                    });
                }
                else
                    adStatitem.playNum++;
            }
            else
                KDXFAdStatNMonitor(currentAd);

            // As in PlayBottomAd, the first path is shown and an ad without paths leaves the image
            // unchanged.
            if (currentAd.picPaths.Count == 1)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(System.Net.Cache.RequestCacheLevel.CacheIfAvailable));
            }
            else if (currentAd.picPaths.Count == 2)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(System.Net.Cache.RequestCacheLevel.CacheIfAvailable));

            }
            else if (currentAd.picPaths.Count >= 3)
            {
                _bottomImage.Source = new BitmapImage(new Uri(currentAd.picPaths[0]), new RequestCachePolicy(System.Net.Cache.RequestCacheLevel.CacheIfAvailable));
            }
        }
    }
}
