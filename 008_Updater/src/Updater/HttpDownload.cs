/*
 * Downloads a URL to a local file, resuming from the file's current length, while a one-second
 * timer reports progress through the callback given to SetPercentCall. DownloadFile updates
 * nCurrent and nTotal as it reads, and TimerCall reads them on the timer's thread between the
 * Start and Stop calls in DownloadFile.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Timers;

namespace Updater
{
    public class HttpDownload
    {
        public filePercentCall mPerCall;//每次下载百分比调用事件
        private long nCurrent;//当前下载字节数
        private long nTotal;//文件总字节数
        private long nLast;//上一次字节数
        private double dSpeed;
        System.Timers.Timer tmProgress = new System.Timers.Timer();
        public HttpDownload()
        {
            tmProgress.Elapsed += new System.Timers.ElapsedEventHandler(TimerCall);
            tmProgress.Interval = 1000;
        }


        public delegate void filePercentCall(double nPer, double dSpeed);
        //设置回调事件
        public void SetPercentCall(filePercentCall callback)
        {
            mPerCall = callback;
        }


        /// <summary>
        /// Percent is bytes so far over the HEAD size; speed is the kilobytes received since the
        /// previous tick. Example: nTotal 1,048,576, nLast 409,600 and nCurrent 512,000 give about
        /// 48.8 percent and 100 KB.
        /// </summary>
        public void TimerCall(object sender, ElapsedEventArgs e)
        {
            if (mPerCall != null)
            {
                double nPercent = (nCurrent * 1.0 / nTotal) * 100;
                dSpeed = (nCurrent - nLast) / 1024.0;
                mPerCall((double)nPercent, dSpeed);
                nLast = nCurrent;
            }

        }

        //返回下载文件的大小
        public long GetHttpFileLength(string url)
        {
            // Uses a HEAD request with a 30-second timeout. Returns 0 for a non-OK status or a
            // WebException; a response without a length gives -1, which DownloadFile rejects like
            // 0.
            long nFileLength = 0;
            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
                httpRequest.Method = "HEAD";  //这里要用HEAD ,不要用GET
                httpRequest.Timeout = 30000;
                HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                    nFileLength = response.ContentLength;
                response.Close();
                return nFileLength;
            }
            catch (WebException)
            {
                return 0;
            }
        }

        public bool DownloadFile(string sDownUrl, string strFileName)
        {
            bool bReturn = false;
            long nSeek = 0;
            nCurrent = 0;
            nLast = 0;
            FileStream fs;
            // An existing file is treated as a partial download: the stream moves to its end and
            // its length becomes the resume offset.
            if (File.Exists(strFileName))
            {
                fs = File.OpenWrite(strFileName);
                nSeek = fs.Length;
                fs.Seek(nSeek, SeekOrigin.Current);
            }
            else
            {
                fs = new FileStream(strFileName, FileMode.Create);
                nSeek = 0;
            }
            tmProgress.Start();
            Stream myStream = null;
            try
            {
                nTotal = GetHttpFileLength(sDownUrl);
                if (nTotal <= 0)
                {
                    UpdateLog.GetLog().WriteLog(string.Format("下载文件{0}失败，文件大小异常,size:{1}", sDownUrl, nTotal));
                    fs.Close();
                    tmProgress.Stop();
                    return false;
                }
                HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create(sDownUrl);//创建请求
                // A file already as long as the remote size counts as complete and no body is
                // requested; otherwise a Range header asks only for bytes after the offset.
                if (nSeek == nTotal)
                {
                    fs.Close();
                    tmProgress.Stop();
                    return true;
                }
                if (nSeek > 0)
                    httpRequest.AddRange((int)nSeek);
                myStream = httpRequest.GetResponse().GetResponseStream();//接受返回
                //开始读取文件
                byte[] btContent = new byte[512];
                int intSize = myStream.Read(btContent, 0, 512);
                // Counting starts at the resume offset so progress and the final check cover the
                // whole file, not just this session.
                nCurrent = nSeek + intSize;
                nLast = nSeek + intSize;
                while (intSize > 0)
                {
                    fs.Write(btContent, 0, intSize);
                    intSize = myStream.Read(btContent, 0, 512);
                    nCurrent = nCurrent + intSize;

                }
                fs.Close();
                myStream.Close();
                // Success needs the byte count to equal the HEAD size exactly.
                bReturn = (nCurrent == nTotal);
            }
            catch (Exception ex)
            {
                UpdateLog.GetLog().WriteLog("下载文件" + sDownUrl + "失败，" + ex.ToString());
                fs.Close();
                if (myStream != null)
                    myStream.Close();
                bReturn = false;
            }
            tmProgress.Stop();
            return bReturn;
        }






    }
}
