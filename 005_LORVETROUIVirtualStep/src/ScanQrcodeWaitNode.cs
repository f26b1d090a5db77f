/*
 * Connects to the websocket callback service through HttpWebRevImp, shows a QR wait window and
 * then waits for a pushed message. Each message is decoded as UTF-8 JSON on the UI dispatcher. It
 * is checked against the configured QrcodeDataType and the current user's openId, and then handed
 * to QrCodeDmn. The raw JSON is stored under "ScanBackData" and the flow advances. Parse errors,
 * empty data, nonzero codes and connection errors show a prompt and go home. Type or openId
 * mismatches are only logged. ClearResource closes both the window and the connection.
 */
using SyreTia.DataDefine.Entity.Diagnosis;
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Prescription;
using DradaRio.Service;
using DradaRio.User;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views.Common;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.Trade.ReciveSerImp;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using WebSocketSharp;

using LORVETRO.APP.IocFactory;
namespace LORVETRO.UI.VirtualStep
{
    /// <summary>
    /// 微信获取医生等候
    /// </summary>
    public class ScanQrcodeWaitNode : StepNodeBase
    {
        #region variable
        /// <summary>
        /// 等待窗口
        /// </summary>
        Window window;

        /// <summary>
        /// 显示用DataContext
        /// </summary>
        private QrcodeWaitDataContext dataContext = null;
        #endregion

        #region 流程中决定分支流程的固定流程配置参数
        /// <summary>
        /// 无mac地址
        /// </summary>
        public bool IsHaveMac
        {
            get
            {
                bool IsHaveMac = false; ;
                try
                {
                    object isAutoVideo = GetFlowResource("IsHaveMac");
                    if (isAutoVideo != null)
                    {
                        // A stored value that is not a boxed bool throws, the empty catch swallows
                        // it, and the result is false.
                        IsHaveMac = (bool)isAutoVideo;
                    }
                }
                catch (Exception)
                {

                }
                return IsHaveMac;
            }
        }

        /// <summary>
        /// 扫码对接节点类型，汇<C4><F9>业务按原逻辑注册返回
        /// </summary>
        public int QrcodeDataType
        {
            get
            {
                // Default -1 applies when no type is configured, so any callback with a real type
                // value fails the type check.
                var dataType = -1;
                try
                {
                    object isAutoVideo = GetFlowResource("QrcodeDataType");
                    if (isAutoVideo != null)
                    {
                        dataType = (int)isAutoVideo;
                    }
                }
                catch (Exception)
                {

                }
                return dataType;
            }
        }
        #endregion

        #region 虚拟节点实现

        public override void InitResource()
        {
            base.InitResource();

            // The connection is opened before the window is shown. Messages arrive through
            // OnMessage and failures through OnError.
            HttpWebRevImp.Instance.ConnectWs(OnMessage, OnError, IsHaveMac);
            ShowWindow();
        }

        public override void ClearResource()
        {
            window?.Close();

            HttpWebRevImp.Instance.Close();
        }

        private void ShowWindow()
        {
            // An earlier window that is still active is closed before a new window and DataContext
            // replace it.
            if (window != null && window.IsActive)
            {
                window.Close();
                window = null;
            }

            window = new QrCodeWaitWindow(() => this.OnGoHomeRequest());
            dataContext = new QrcodeWaitDataContext();
            window.DataContext = dataContext;
            // The main window owns the wait window, so it stays above it.
            window.Owner = Application.Current.MainWindow;
            window.Show();
        }
        #endregion

        /// <summary>
        /// 计时响应调<D3C3><F7>法
        /// </summary>
        /// <param name="iTime">时间递增基数，初始值为0</param>
        public override void TimeNotifyEvent(int iTime)
        {
            if (dataContext != null)
            {
                // Countdown reaches the screen through the data context binding, not through a
                // direct call on the window.
                dataContext.CountDown = iTime;
            }
        }

        private void OnMessage(object sender, MessageEventArgs args)
        {

            // WebSocketSharp raises messages off the UI thread, so handling is marshalled to the
            // UI dispatcher with a blocking Invoke before any flow state or window is touched.
            DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
              {
                  try
                  {
                      string wechatData = Encoding.UTF8.GetString(args.RawData);
                      PelveNo.Instance.WriteLog("QrcodeWait.cs, 回调信息:" + wechatData);
                      WeChatCallBackData<object> data = JsonDeal.JsonToObject<WeChatCallBackData<object>>(wechatData);

                      if (!IsDataRight(data))
                      {
                          return;
                      }

                      // No typed payload is expected here, so the inner data argument is null.
                      QrCodeDmn.Instance.ParseScanQrcodeData<WeChatCallBackData<object>, object, object>(data, null);

                      //数据存储
                      SetFlowResource("ScanBackData", wechatData);

                      // Advances only after the raw JSON is stored, so later steps can read it.
                      OnNextRequest();
                  }
                  catch (Exception ex)
                  {
                      PelveNo.Instance.WriteLog("QrcodeWait.cs, 回调信息解析异常", ex);
                      ShowPrompt("处理微信返回数据异常，请稍后重试！");
                  }
              }));
        }

        bool IsDataRight(WeChatCallBackData<object> data)
        {
            if (data == null)
            {
                ShowPrompt("微信返回数据为空，请稍后重试！");
                return false;
            }

            if (data.type != this.QrcodeDataType)
            {
                PelveNo.Instance.WriteLog(
                    $"ScanQrcodeWaitNode,  data.type=${data.type},QrcodeDataType=${this.QrcodeDataType}");
                return false;
            }

            // The openId must be non-empty and equal to the logged-in user's openId in
            // UserInfoDmn. Otherwise the message is ignored without a prompt.
            if (string.IsNullOrEmpty(data.openId) || data.openId != UserInfoDmn.Instance.openId)
            {
                PelveNo.Instance.WriteLog("错误的openId 当前openId=$" + data.openId + ", 扫码openId=$" + UserInfoDmn.Instance.openId);
                return false;
            }

            if (data.code != 0)
            {
                ShowPrompt("微信处理异常，请稍后重试！");
                return false;
            }

            return true;
        }


        private void ShowPrompt(string promptStr)
        {
            try
            {
                // BeginInvoke queues the prompt and the home request on the dispatcher instead of
                // running them inline.
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PromptWindow4.Instance.SetPromptText(promptStr, true, "确定");
                    OnGoHomeRequest();
                }));
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ScanQrcodeWaitNode,ShowGetDoctorPrompt", ex);
            }
        }

        private void OnError(string errorMsg)
        {
            // An error text of "0" is ignored. Any other text is logged and shown as a connection
            // failure.
            if ("0" == errorMsg)
            {
                return;
            }
            PelveNo.Instance.WriteLog("ScanQrcodeWaitNode OnError :" + errorMsg);
            ShowPrompt("连接微信回调服务失败：" + errorMsg);
        }
    }
}
