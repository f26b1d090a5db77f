/*
 * Keeps one shared WebSocket connection to a server whose base address comes from SetServerUrl or
 * the "RecipeWsService" config value, with storeId and, optionally, mac as query parameters.
 * ConnectWs stores the message and status callbacks, builds the URL, attaches the handlers and
 * connects; OnOpen resets the retry counter and reports "0". When the connection closes while not
 * deliberately closed, WsClient_OnClose retries on a task up to MaxReconnCount times, reporting
 * "11" before each attempt and "1" when it stops. Close sets isClose so that ReConnect and later
 * close events do nothing.
 */
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Trade.Interface;
using System;
using System.Threading;
using System.Threading.Tasks;
using WebSocketSharp;

namespace LORVETRO.Trade.ReciveSerImp
{
    public class HttpWebRevImp
    {
        private object LockObj = new object();

        private static HttpWebRevImp _Instance;
        public static HttpWebRevImp Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // CompareExchange stores the new instance only if _Instance is still null, so
                    // concurrent first callers all return the same stored object and any extra
                    // instance is dropped.
                    Interlocked.CompareExchange(ref _Instance, new HttpWebRevImp(), null);
                }

                return _Instance;
            }
        }

        private WebSocketSharp.WebSocket wsClient;
        private bool isClose = false;
        private string wsServer;
        private Action<string> myEventErrorHandler;

        private EventHandler<MessageEventArgs> msgEventHandler;
        private string myUrl;
        /// <summary>
        /// Counts reconnect attempts since the last ConnectWs call or successful open.
        /// </summary>
        private int repickConnCount = 0;
        private const int MaxReconnCount = 2;
        private bool IsHaveMac = false;
        /// <summary>
        /// Reuses the callbacks and mac flag saved by the last ConnectWs call.
        /// </summary>
        public void ReConnect()
        {
            if (!isClose) {
                ConnectWs(msgEventHandler, myEventErrorHandler, IsHaveMac);
            }
        }

        public void SetServerUrl(string str)
        {
            wsServer = str;
        }

        public void ConnectWs(EventHandler<MessageEventArgs> eventHandler, Action<string> eventErrorHandler = null, bool haveMac = false)
        {
            try
            {
                IsHaveMac = haveMac;
                // Resetting here gives each explicit connect a fresh budget of MaxReconnCount
                // retries.
                repickConnCount = 0;
                myEventErrorHandler = eventErrorHandler;
                msgEventHandler = eventHandler;
                // A URL already set through SetServerUrl wins; the config value is read only when
                // none is set, and is then kept in wsServer.
                if (string.IsNullOrEmpty(wsServer))
                {
                    wsServer = SyreTia.Utility.AppNetConfigSetting.GetValue("RecipeWsService");
                }

                if (string.IsNullOrEmpty(wsServer))
                {
                    PelveNo.Instance.WriteLog("获取Ws服务地址失败");
                    return;
                }

                PelveNo.Instance.WriteLog("HttpWebRevImp ConnectWs 开始!");

                var macId = MACHelper.IsCorrectFormat(RequestCachData.Instance.MacId) ? RequestCachData.Instance.MacId : null;
                String url = null;
                if(haveMac)
                url = wsServer + "ws?storeId=" + RequestCachData.Instance.storeID + "&mac=" + macId;
                else
                    url = wsServer + "ws?storeId=" + RequestCachData.Instance.storeID;

                PelveNo.Instance.WriteLog("连接微信回调服务，url=" + url);

                myUrl = url;
                wsClient = new WebSocketSharp.WebSocket(url);

                wsClient.OnError += (s, ea) =>
                {
                    PelveNo.Instance.WriteLog("HttpWebRevImp OnError " + ea.Message);
                };

                wsClient.OnMessage += eventHandler;
                wsClient.OnClose += WsClient_OnClose;
                wsClient.OnOpen += (s, ea) =>
                  {
                      PelveNo.Instance.WriteLog("HttpWebRevImp OnOpen");
                      repickConnCount = 0;
                      if (myEventErrorHandler != null)
                      {
                          myEventErrorHandler("0");
                      }
                  };

                // isClose is cleared before Connect so a close during connecting triggers retries.
                lock (LockObj)
                {
                    isClose = false;
                }
                wsClient.Connect();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex.Message);
            }
        }

        void WsClient_OnClose(object sender, CloseEventArgs e)
        {
            // The retry, including its 3-second wait, runs on a task rather than in the close
            // callback. Trace: first close gives count 1, reports "11" and reconnects; the second
            // gives 2; the third gives 3, which exceeds 2, so it reports "1".
            Task.Factory.StartNew(() => {
                PelveNo.Instance.WriteLog("HttpWebRevImp OnClose");
                if (!isClose && wsClient != null)
                {
                    repickConnCount++;
                    if (repickConnCount <= MaxReconnCount)
                    {
                        if (myEventErrorHandler != null)
                        {
                            myEventErrorHandler("11");
                        }
                        Thread.Sleep(3000);
                        try
                        {
                            PelveNo.Instance.WriteLog(string.Format("HttpWebRevImp 开始重连 {0} 次!", repickConnCount));
                            wsClient.Connect();
                        }
                        catch
                        { }
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("HttpWebRevImp 重连已经达到最大 {0} 次，不再进行自动重连！", MaxReconnCount));
                        if (myEventErrorHandler != null)
                        {
                            myEventErrorHandler("1");
                        }
                    }
                }
            });
        }
        public void Close()
        {
            lock (LockObj)
            {
                // Set before closing so the close event raised by wsClient.Close skips
                // reconnection.
                isClose = true;
            }
            
            try
            {
                PelveNo.Instance.WriteLog("HttpWebRevImp WsClient Close!");
                if (wsClient != null)
                    wsClient.Close();
            }
            catch { }

            // Pending close handlers also check wsClient for null, so clearing it stops their
            // retries.
            wsClient = null;
        }
    }
}
