/*
 * Serves WPF bitmaps by URL through a two-level cache. The first level is an in-memory dictionary
 * keyed by the raw URL. The second is a folder of JPEG files named by the URL's MD5 under the
 * application base directory. GetOrDownloadImage tries memory, then disk. On a miss it downloads
 * the bytes with a timed WebClient, decodes them and saves them back to memory and, when enabled,
 * to disk. The result is frozen before it is returned. Failures are logged and reported as false
 * or null rather than thrown.
 */
using System.Net;
using SyreTia.Log;

namespace DradaRio
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Media.Imaging;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Threading;

    
    using SyreTia.Log;
    using SyreTia.Utility;


    /// <summary>
    /// ImageCaches 的摘要说明
    /// </summary>
    public class ImageCache
    {
        /// <summary>
        /// One lock object guards both singleton creation and replacement of the images dictionary.
        /// </summary>
        private static object SyncRoot = new object();
        private static ImageCache instance;
        /// <summary>
        /// The setter lets callers swap in another instance, for example a fresh one, and every
        /// later Instance read returns it.
        /// </summary>
        public static ImageCache Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new ImageCache(),
                                                                     null);
                    }
                }
                return instance;
            }
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }

        /// <summary>
        /// Relative to the base directory and ending in a backslash, so file names can be appended
        /// directly.
        /// </summary>
        public const string DefaultRootPath = @"ImageStorage\";

        /// <summary>
        /// Created lazily by the Images getter. ClearImages reads this field directly, so it does
        /// nothing before first use.
        /// </summary>
        private ConcurrentDictionary<string, BitmapImage> images;

        /// <summary>
        /// Initializes a new instance of the ImageCache class.
        /// 构造方法
        /// </summary>
        public ImageCache()
        {
            // May be null if the base directory cannot be read. The disk methods then retry
            // GetRootPath on their next call.
            this.ImageCacheRootPath = this.GetRootPath();
        }

        /// <summary>
        /// Gets or sets images.
        /// 图片集
        /// </summary>
        public ConcurrentDictionary<string, BitmapImage> Images
        {
            // Creating the dictionary inside the lock stops two threads from each installing their
            // own dictionary and losing entries.
            get
            {
                lock (SyncRoot)
                {
                    if (this.images == null)
                    {
                        this.images = new ConcurrentDictionary<string, BitmapImage>();
                    }
                }

                return this.images;
            }

            set
            {
                lock (SyncRoot)
                {
                    this.images = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets 图片硬盘缓存位置.
        /// 图片硬盘缓存位置
        /// </summary>
        public string ImageCacheRootPath;

        /// <summary>
        /// Lookup, download and save all go through Instance, not this object. The results land in
        /// the singleton's caches even when the method is called on another ImageCache. Null is
        /// returned when the download fails.
        /// </summary>
        public BitmapImage GetOrDownloadImage(string imageUrl, bool isHardDiskEnable)
        {
            BitmapImage image = null;
            if (!Instance.GetImage(imageUrl, out image, isHardDiskEnable))
            {
                if (Instance.DownloadImage(imageUrl, out image))
                {
                    Instance.SaveImage(imageUrl, image, isHardDiskEnable);
                }
            }

            if (image != null)
            {
                // Freezing a WPF Freezable makes it read-only and usable from threads other than
                // the one that created it. Callers therefore cannot change the returned image.
                image.Freeze();
            }

            return image;
        }

        /// <summary>
        /// 从内存获取图片方法
        /// </summary>
        /// <param name="key">已经经过md5的url</param>
        /// <param name="image">获得图片</param>
        /// <returns>获得是否成功</returns>
        public bool GetImage(string key, out BitmapImage image, bool isHardDiskEnable)
        {
            image = null;

            try
            {
                // Memory is keyed by the raw URL. The disk file is keyed by its MD5 form. A disk
                // hit is copied into memory so the next call skips the file read.
                if (!GetImageFromMemory(key, out image)&isHardDiskEnable)
                {
                    if (GetImageFromHardDisk(GetNewKey(key), out image))
                    {
                        SaveImageToMemory(key, image);
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged and treated as a miss, which sends GetOrDownloadImage on
                // to a download.
                PelveNo.Instance.WriteLog("ImageCache GetImage  ", ex);
                return false;
            }

            return true;
        }
        /// <summary>
        /// 统一存储方法
        /// </summary>
        /// <param name="key"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public void SaveImage(string key, BitmapImage image, bool isHardDiskEnable)
        {
            // Memory is always written. The disk copy is written only when the caller enables it.
            SaveImageToMemory(key, image);

            if (isHardDiskEnable)
            {
                SaveImageToHardDisk(GetNewKey(key), image);
            }
        }
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="url"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public bool DownloadImage(string url, out BitmapImage image)
        {
            image = null;
            // Null or empty URLs fail without a network call or a log entry.
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }


            try
            {
                byte[] buffer = null;
                // Because buffer is a byte array, this calls the byte[] overload below, which does
                // the network fetch.
                if (DownloadImage(url, out buffer))
                {
                    image = new BitmapImage();
                    MemoryStream ms = new MemoryStream(buffer);
                    image.BeginInit();
                    image.StreamSource = ms;
                    // OnLoad decodes the whole stream during EndInit. Decode errors therefore
                    // surface here, inside the try, and are logged.
                    image.CacheOption = BitmapCacheOption.OnLoad;//指定创建BitmapImage时所使用的缓存选项 
                    image.EndInit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ImageCache DownloadImage 2 ", ex);
            }
            return false;

        }
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="url"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public bool DownloadImage(string url, out byte[] buffer)
        {
            buffer = null;
            try
            {
                // HttpWebRequest timeouts are in milliseconds, so 5000 gives the connect/response
                // and read/write phases five seconds each.
                using (NewWebClient client = new NewWebClient(5000))
                {
                    // DownloadData throws on an HTTP error status or a timeout. That lands in the
                    // catch, which leaves buffer null and returns false.
                    buffer = client.DownloadData(url);
                }
                return true;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ImageCache DownloadImage 1 ", ex);
            }

            return false;
        }
        #region  保存到内存&读取&删除
        /// <summary>
        /// 内存，字典
        /// </summary> 
        /// <param name="key"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public bool GetImageFromMemory(string key, out BitmapImage image)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(key))
            {
                // On a miss, TryGetValue sets image to null, so the out value is always assigned.
                if (this.Images.TryGetValue(key, out image) == true)
                {
                    result = true;
                }
            }
            else
            {
                image = null;
            }

            return result;
        }
        public bool SaveImageToMemory(string key, BitmapImage image)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(key)&& image != null)
            {
                try
                { 
                    // The update delegate returns the existing value. If the key is already
                    // cached, the old image stays and the new one is dropped, although the method
                    // still returns true.
                    this.Images.AddOrUpdate(key, image, (k, v) => v);
                    result = true;
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog("ImageCache SaveImageToMemory  ", ex);
                }
            }
            return result;
        }

        public void DeletImageForMemory(string key, out BitmapImage image)
        {
            image = null;
            try
            {
                 // Removes the entry, if present, and hands it back. A missing key leaves image
                 // null.
                 this.Images.TryRemove(key, out image);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ImageCache DeletImageForMemory  ", ex);
            } 
        }
        #endregion

        #region  硬盘=保存磁盘&读取&删除
        /// <summary>
        /// 硬盘= 从本地硬盘获取图片方法
        /// </summary>
        /// <param name="key"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public bool GetImageFromHardDisk(string key, out BitmapImage image)
        {
            image = null;
            bool getResult = false;
            try
            {
                if (!string.IsNullOrEmpty(this.ImageCacheRootPath))
                {
                    // The path is the root plus the MD5 key plus ".jpeg", for example
                    // "<base>ImageStorage\<md5>.jpeg", matching what SaveImageToHardDisk writes.
                    string filePath = this.ImageCacheRootPath + key + ".jpeg";
                    if (File.Exists(filePath))
                    {
                        // With OnLoad, the image keeps its decoded pixels after the using block
                        // disposes the file stream.
                        using (FileStream stream = new FileStream(filePath, FileMode.Open))
                        {
                            image = new BitmapImage();
                            image.BeginInit();
                            image.StreamSource = stream;
                            image.CacheOption = BitmapCacheOption.OnLoad;//指定创建BitmapImage时所使用的缓存选项  
                            image.EndInit();
                            getResult = true;
                        }
                    }
                }
                else
                {
                    // An empty root means this call returns false. It only refreshes the root for
                    // later calls.
                    this.ImageCacheRootPath = GetRootPath();
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ImageCache GetImageFromHardDisk  ", ex);
            }

            return getResult;
        }

        /// <summary>
        /// 硬盘=保存到硬盘
        /// </summary>
        /// <param name="key"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public bool SaveImageToHardDisk(string key, BitmapImage image)
        {
            var saveResult = false;
            // The original encoded bytes are needed to re-save the image. An image without a
            // readable StreamSource is logged and not written.
            var stream = image?.StreamSource;
            if (!string.IsNullOrEmpty(key) && (stream != null && stream.CanRead == true))
            {
                try
                {
                    PelveNo.Instance.WriteLog("ImageCache SaveImageToHardDisk2 ImageCacheRootPath="+this.ImageCacheRootPath);

                    if (!string.IsNullOrEmpty(this.ImageCacheRootPath))
                    {
                        string filePath = this.ImageCacheRootPath + key + ".jpeg";
                        try
                        {
                            // Errors while creating the folder or deleting the old file are
                            // swallowed. If they matter, the Save below fails and the outer catch
                            // logs it.
                            if (!Directory.Exists(this.ImageCacheRootPath))
                            {
                                System.IO.Directory.CreateDirectory(this.ImageCacheRootPath);
                            }

                            if (File.Exists(filePath))
                            {
                                File.Delete(filePath);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // GDI+ reads the stream and re-encodes it as JPEG, whatever the downloaded
                        // format was.
                        using (Bitmap srcBitmap = new Bitmap(stream))
                        {
                            srcBitmap.Save(filePath, ImageFormat.Jpeg);
                        }

                        saveResult = true;
                    }
                    else
                    {
                        this.ImageCacheRootPath = GetRootPath();
                    }
                }
                catch (System.Exception ex)
                {
                    PelveNo.Instance.WriteLog("ImageCache SaveImageToHardDisk2  ", ex);
                }
            }
            else
            {
                PelveNo.Instance.WriteLog(string.Format("ImageCache SaveImageToHardDisk2  key={0} stream==null{1} stream.canred={2}", key, stream==null, stream?.CanRead));
            }

            return saveResult;
        }

        public void DeletImageForHardDisk(string key)
        {

        }
        #endregion

        /// <summary>
        /// 得到key
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string GetNewKey(string Key)
        {   
            // Turns the URL into the MD5 text used as the disk file name, so the URL's own
            // characters never reach the path.
            return MD5Deal.GetStringSourceMD5(Key);
        }

        public string GetRootPath()
        {
            string resultPath = null;
            try
            {
                // If the base directory is empty or throws, the result stays null, and both disk
                // methods treat that as no disk cache.
                var basePath = AppDirectory.GetBaseDir(true);
                if (!string.IsNullOrEmpty(basePath)) resultPath = basePath + DefaultRootPath;
            }
            catch (Exception)
            {

            }
            return resultPath;
        }
        public void ClearImages()
        {
            lock (SyncRoot)
            {
                // Empties only the memory level. Files on disk are left in place.
                if (this.images != null) this.images.Clear();
            }
        }
    }

    /// <summary>
    /// A WebClient whose only change is to apply one Timeout value to every request it creates.
    /// </summary>
    public class NewWebClient : WebClient
    {
        private int _timeout;
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        public NewWebClient()
            :base()
        {
            _timeout = 6;
        }

        public NewWebClient(int timeout)
            : this()
        {
            // Chains to the parameterless constructor first, then overrides its default with the
            // caller's value in milliseconds.
            _timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            // The cast expects an http or https address. Other schemes throw here, and
            // DownloadImage's catch turns that into a false result.
            HttpWebRequest wr = (HttpWebRequest)base.GetWebRequest(address);
            wr.Timeout = Timeout;
            wr.ReadWriteTimeout = Timeout;
            return wr;
        }
    }
}
