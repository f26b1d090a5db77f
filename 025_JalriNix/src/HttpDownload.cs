using System;
using System.IO;
using System.Net;
using SyreTia.Log;

namespace LORVETRO.UI.Framework.View.Views
{
    /// <summary>
    /// Downloads one file over HTTP (Update.UpdateUpdater fetches Updater.exe with it).
    /// </summary>
    public class HttpDownload
    {
        /// <summary>
        /// Saves the file at url to fileName; overwrite replaces a file already there.
        /// True when the whole body (Content-Length, when the server sends one) was written.
        /// </summary>
        public bool DownloadFile(string url, string fileName, bool overwrite)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    if (!overwrite)
                        return true;
                    File.Delete(fileName);
                }
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 30000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream body = response.GetResponseStream())
                using (FileStream file = new FileStream(fileName, FileMode.Create))
                {
                    body.CopyTo(file);
                    return response.ContentLength < 0 || file.Length == response.ContentLength;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("HttpDownload " + url, ex);
                return false;
            }
        }
    }
}
