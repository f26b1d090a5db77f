/*
 * Writes log text to dated files under pclog, or separately to the console. Callers use the lazily
 * created Instance, and all three WriteLog overloads lead into StaticWriteLog. StaticWriteLog
 * builds the month folder and the file name, formats a timestamped entry and appends it while
 * holding a lock shared by every caller.
 */
using log4net;
using log4net.Config;
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace SyreTia.Log
{
    /// <summary>
    /// 日志记录类
    /// </summary>
    public class PelveNo
    {
        ILog log4netImp;

        private PelveNo()
        {
            // Configures log4net from the application's XML configuration and takes a logger for
            // this type.
            XmlConfigurator.Configure();
            log4netImp = LogManager.GetLogger(typeof(PelveNo));
        }

        private static PelveNo _Instance = null;

        /// <summary>
        /// Shared by all callers so that appends from different threads don't interleave within a
        /// file.
        /// </summary>
        private static readonly object _fileLock = new object();

        public static PelveNo Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // Racing threads may each construct an instance, but CompareExchange stores
                    // only the first one, so every caller gets the same stored object.
                    Interlocked.CompareExchange(ref _Instance, new PelveNo(), null);
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 文本日志
        /// </summary>
        /// <param name="logInfo">日志信息</param>
        /// <param name="saveType">生成到文件的名称前缀</param>
        public void WriteLog(string logInfo, PelveNoTypeEnum saveType = PelveNoTypeEnum.None)
        {
            WriteLog(logInfo, null, saveType);
        }

        /// <summary>
        /// 生成日志信息
        /// 按照“程序运行路径\pclog\年-月\前缀年-月-日.log”生成日志
        /// </summary>
        /// <param name="info"></param>
        static void StaticWriteLog(string info, PelveNoTypeEnum saveType = PelveNoTypeEnum.None)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            StringBuilder sbInfo = new StringBuilder(baseDir, 200);
            //不以“\”结尾，则追加
            if (!baseDir.EndsWith("\\") && !baseDir.EndsWith("/"))
            {
                sbInfo.Append("\\");
            }
            sbInfo.Append("pclog\\");
            sbInfo.Append(DateTime.Now.ToString("yyyy-MM") + "\\");
            // The folder path is finished here so it can be created before the file name is
            // appended to the same builder.
            string dir = sbInfo.ToString();
            if (!Directory.Exists(dir))
            {
                //判断不存在，创建
                Directory.CreateDirectory(dir);
            }
            // The enum name becomes the file prefix, so tradeLog gives tradeLogyyyy-MM-dd.log in
            // the month folder; None uses LogInfo instead.
            if (saveType != PelveNoTypeEnum.None)
            {
                sbInfo.Append(saveType.ToString());
            }
            else
            {
                sbInfo.Append("LogInfo");
            }
            sbInfo.Append(DateTime.Now.ToString("yyyy-MM-dd") + ".log");

            dir = sbInfo.ToString();

            // Each entry starts on a new line with a banner around the millisecond timestamp, and
            // the text follows on the next line.
            StringBuilder msg = new StringBuilder("\r\n====================", 500);
            msg.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            msg.Append("====================\r\n");
            msg.Append(info);

            lock (_fileLock)
            {
            // Any failure in opening or writing is swallowed, so the entry is lost without the
            // caller knowing.
            try
            {
                //以写的方式打开文件流
                using (var file = new FileStream(dir, FileMode.Append, FileAccess.Write))
                {
                    var bytes = Encoding.Default.GetBytes(msg.ToString());
                    file.Write(bytes, 0, bytes.Length);
                    file.Close();
                }
            }
            catch { }
            }

        }

        /// <summary>
        /// 写日志信息
        /// </summary>
        /// <param name="e">异常</param>
        /// <param name="saveType">生成到文件的名称前缀</param>
        public void WriteLog(Exception e, PelveNoTypeEnum saveType = PelveNoTypeEnum.None)
        {
            WriteLog("", e, saveType);
        }

        /// <summary>
        /// 写日志信息
        /// </summary>
        /// <param name="logInfo"></param>
        /// <param name="e">异常</param>
        /// <param name="saveType">生成到文件的名称前缀</param>
        public void WriteLog(string logInfo, Exception e, PelveNoTypeEnum saveType = PelveNoTypeEnum.None)
        {
            if (e != null)
            {
                // Only e.Message is added, not the stack trace or inner exceptions.
                StaticWriteLog(logInfo + " \r\n 异常信息：" + e.Message, saveType);
            }
            else
            {
                StaticWriteLog(logInfo, saveType);
            }
        }

        /// <summary>
        /// 日志输出到控制台
        /// </summary>
        /// <param name="logInfo"></param>
        /// <param name="e"></param>
        public void ConsoleToWindow(string logInfo, Exception e)
        {
            StringBuilder sbInfo = new StringBuilder();
            // The console line shows only the time of day in the current culture's long time
            // format, with no date.
            sbInfo.Append(DateTime.Now.ToLongTimeString());
            sbInfo.Append("    ");
            sbInfo.Append(logInfo);
            if (e != null)
            {
                sbInfo.Append(" \r\n 异常信息：");
                sbInfo.Append(e.Message);
            }
            Console.WriteLine(sbInfo.ToString());
        }

    }
}
