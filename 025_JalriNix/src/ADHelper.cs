/*
 * Keeps ads from two sources in one list: server ads and third-party ads, told apart by Source.
 * Each refresh builds a new list and swaps it in through SetLists under sync, so each list is
 * complete before it is assigned. A server refresh keeps the third-party entries, and a
 * third-party refresh keeps everything except the old ads of its own module. Download maps an ad
 * to a file in the AD folder by the file name in its URL and sets localPath. CleanupAds then uses
 * localPath to decide which old files may be deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using JalriNix.Common;
using SyreTia.Log;

namespace JalriNix
{
    /// <summary>
    /// The ads of the store: the list the server gives (pc!pcSearchADinfo.ft) and the third-party
    /// (KDXF) ads, each downloaded once into the AD folder beside the exe. AdList holds every ad,
    /// AdNotImageList the ones that are not pictures (videos). The screensaver (Window1,
    /// VideoWindow) and the consultation screen play them from their local copies.
    /// </summary>
    public static class ADHelper
    {
        /// <summary>
        /// Source value that marks a third-party ad; server ads are recognised only by not having
        /// it.
        /// </summary>
        private const int KDXFSource = 1;
        /// <summary>
        /// These are compared with lower-cased extensions, so .JPG also counts as an image.
        /// </summary>
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };
        private static readonly object sync = new object();

        /// <summary>
        /// Both lists are replaced on a refresh, never edited, and in this class they are only
        /// reassigned together in SetLists.
        /// </summary>
        public static List<ADInfoRes> AdList = new List<ADInfoRes>();
        public static List<ADInfoRes> AdNotImageList = new List<ADInfoRes>();

        private static string AdFolder
        {
            // The AD folder under the application's base directory; Download creates it on first
            // use.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AD"); }
        }

        /// <summary>
        /// Fetches the store's ad list from the server and downloads what is not yet local.
        /// </summary>
        public static void GetADInfo()
        {
            List<ADInfoRes> list = null;
            int result = APPMWebService.GetInstance().GetADInfo(ref list);
            // A failed call or a null list leaves the current lists untouched.
            if (result != 0 || list == null)
            {
                PelveNo.Instance.WriteLog("ADHelper GetADInfo rtv=" + result);
                return;
            }
            // Downloads run outside the lock, so a slow network does not hold sync while files
            // arrive.
            foreach (ADInfoRes ad in list)
                Download(ad);
            lock (sync)
            {
                List<ADInfoRes> all = new List<ADInfoRes>(list);
                // The new server list replaces every server ad, while the third-party ads already
                // in AdList are carried over.
                all.AddRange(AdList.Where(a => a.Source == KDXFSource));
                SetLists(all);
            }
        }

        /// <summary>
        /// Deletes downloaded ad files older than kCleanupAdsDays that no current ad uses.
        /// </summary>
        public static void CleanupAds()
        {
            // A setting of zero or less turns cleanup off.
            if (MainWindow.kCleanupAdsDays <= 0 || !Directory.Exists(AdFolder))
                return;
            HashSet<string> inUse;
            // Paths are normalised to full paths and compared case-insensitively, so a relative
            // localPath still protects its file.
            lock (sync)
                inUse = new HashSet<string>(AdList.Where(a => !string.IsNullOrEmpty(a.localPath)).Select(a => Path.GetFullPath(a.localPath)), StringComparer.OrdinalIgnoreCase);
            foreach (string file in Directory.GetFiles(AdFolder))
            {
                try
                {
                    // A file is deleted only if no ad points at it and it was last written more
                    // than kCleanupAdsDays ago. With 7 days, an unused file written 8 days ago
                    // goes and one written 3 days ago stays. An error on one file is logged and
                    // the loop moves on.
                    if (!inUse.Contains(Path.GetFullPath(file)) && File.GetLastWriteTime(file) < DateTime.Now.AddDays(-MainWindow.kCleanupAdsDays))
                        File.Delete(file);
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog("ADHelper CleanupAds " + file, ex);
                }
            }
        }

        /// <summary>
        /// Refreshes the third-party picture ads of the consultation screen.
        /// </summary>
        public static void GetPictureKDAD()
        {
            GetKDAD(false);
        }

        /// <summary>
        /// Refreshes the third-party video ads of the consultation screen.
        /// </summary>
        public static void GetVideoKDAD()
        {
            GetKDAD(true);
        }

        /// <summary>
        /// Downloads an ad again after its local copy failed to play.
        /// </summary>
        public static void ReDownload(ADInfoRes ad)
        {
            if (ad == null)
                return;
            try
            {
                if (!string.IsNullOrEmpty(ad.localPath) && File.Exists(ad.localPath))
                    File.Delete(ad.localPath);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ADHelper ReDownload", ex);
            }
            // localPath is cleared before downloading, so if the new download fails the ad has no
            // local copy rather than pointing at the deleted file.
            ad.localPath = null;
            Download(ad);
        }

        private static void GetKDAD(bool video)
        {
            // A video refresh fills the floating module and a picture refresh fills the banner
            // module; this value tags the new ads and selects which old ones are replaced.
            AppEnums.AD_TYPE module = video ? AppEnums.AD_TYPE.FloatIcon : AppEnums.AD_TYPE.Picture;
            List<KDXFADWebservice.GetStoreInfoRsp> units = null;
            KDXFADWebservice.GetStoreInfo(ref units);
            // Without store info the lists stay as they are; with store info but no usable bids,
            // this module's third-party ads are emptied.
            if (units == null)
                return;
            string ip = KDXFADWebservice.GetIp();
            List<ADInfoRes> ads = new List<ADInfoRes>();
            // A unit counts as video when its AdType contains "video" in any letter case, and only
            // units of the requested kind are queried.
            foreach (var unit in units.Where(u => IsVideoUnit(u.AdType) == video))
            {
                List<KDXFADWebservice.SeatBid> bids = null;
                KDXFADWebservice.GetAdUnit(ip, unit.AdUnitId, unit.Width, unit.Height, unit.MediaId, ref bids);
                if (bids == null)
                    continue;
                foreach (var bid in bids)
                {
                    ADInfoRes ad = new ADInfoRes();
                    ad.adMoudle = (int)module;
                    ad.Source = KDXFSource;
                    ad.CreateId = bid.CreateId;
                    // A bid is kept only if it carries content of the requested kind; for example,
                    // a picture bid in a video refresh is skipped.
                    if (video && bid.VideoAd != null)
                    {
                        ad.adPath = bid.VideoAd.VideoUrl;
                        ad.ImpUrls = bid.VideoAd.ImpUrls;
                        ad.ClickUrls = bid.VideoAd.ClickUrls;
                        ad.StartUrls = bid.VideoAd.StartUrls;
                        ad.OverUrls = bid.VideoAd.OverUrls;
                    }
                    else if (!video && bid.PictureAd != null)
                    {
                        ad.adPath = bid.PictureAd.ImageUrl;
                        ad.ImpUrls = bid.PictureAd.ImpUrls;
                        ad.ClickUrls = bid.PictureAd.ClickUrls;
                        ad.StartUrls = bid.PictureAd.StartUrls;
                        ad.OverUrls = bid.PictureAd.OverUrls;
                    }
                    else
                        continue;
                    // The ad is listed even if its download fails, in which case localPath stays
                    // unset.
                    Download(ad);
                    ads.Add(ad);
                }
            }
            lock (sync)
            {
                // Only this module's third-party ads are dropped before the new ones are appended;
                // server ads and the other module's ads stay.
                List<ADInfoRes> all = AdList.Where(a => !(a.Source == KDXFSource && a.adMoudle == (int)module)).ToList();
                all.AddRange(ads);
                SetLists(all);
            }
        }

        private static bool IsVideoUnit(string adType)
        {
            return adType != null && adType.IndexOf("video", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static void SetLists(List<ADInfoRes> all)
        {
            AdList = all;
            // An ad with no path counts as not an image and lands in AdNotImageList.
            AdNotImageList = all.Where(a => !IsImage(a.adPath)).ToList();
        }

        private static bool IsImage(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            string clean = path.Split('?')[0];
            return ImageExtensions.Contains(Path.GetExtension(clean).ToLowerInvariant());
        }

        private static void Download(ADInfoRes ad)
        {
            if (string.IsNullOrEmpty(ad.adPath))
                return;
            try
            {
                Directory.CreateDirectory(AdFolder);
                // The local name is the last segment of the URL path. URLs ending in the same name
                // share one file, and a URL whose path ends in "/" gets no download.
                string name = Path.GetFileName(new Uri(ad.adPath).LocalPath);
                if (string.IsNullOrEmpty(name))
                    return;
                string local = Path.Combine(AdFolder, name);
                // An existing file with that name is reused without contacting the server.
                if (!File.Exists(local))
                {
                    // Downloading to a .part file and renaming it afterwards means the final name
                    // appears only for a complete download; a failed download does not set
                    // localPath.
                    string part = local + ".part";
                    using (WebClient client = new WebClient())
                        client.DownloadFile(ad.adPath, part);
                    File.Move(part, local);
                }
                ad.localPath = local;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ADHelper download " + ad.adPath, ex);
            }
        }
    }
}
