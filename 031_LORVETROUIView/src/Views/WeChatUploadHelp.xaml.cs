/*
 * Waiting screen while the user uploads medical records from a phone. On load it opens a websocket
 * through HttpWebRevImp, decodes each message as UTF-8 JSON into WechatResultData, and acts only
 * when the ftId matches the current user and wxupload is 1. It then starts a new business in
 * UserInfoDmn and advances along a named branch on the UI thread. Unloading closes the connection,
 * and the buttons step back or forward.
 */
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.User;
using LORVETRO.Trade.DTP.Entries;
using LORVETRO.Trade.ReciveSerImp;
using WebSocketSharp;
using LORVETRO.UI.StepNode;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// WeChatUploadHelp.xaml 的交互逻辑
    /// </summary>
    public partial class WeChatUploadHelp : StepNodeBase
    {
        /// <summary>
        /// Payload of a scan callback; only a wxupload value of 1 makes the page advance.
        /// </summary>
        public class WechatResultData
        {
            public string ftId { get; set; }
            public int wxupload { get; set; }
        }
        public WeChatUploadHelp()
        {
            InitializeComponent();
        }

        private void cancle_Click(object sender, RoutedEventArgs e)
        {
            OnBackRequest();
        }

        private void phoneUp_Click(object sender, RoutedEventArgs e)
        {
            OnNextRequest();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            HttpWebRevImp.Instance.ConnectWs(new EventHandler<MessageEventArgs>((s,ea)=>
            {
                string result = System.Text.Encoding.UTF8.GetString(ea.RawData);
                PelveNo.Instance.WriteLog($"WeChatUploadHelp 收到微信扫码回调，数据：{result}");
                var wechatResult = JsonDeal.JsonToObject<WechatResultData>(result);
                int wxupload = 0;
                // A null parse result skips all handling without a log entry.
                if (wechatResult != null)
                {
                    // string.Equals is ordinal and case-sensitive, and two nulls compare equal.
                    if (string.Equals(UserInfoDmn.Instance.ftId, wechatResult.ftId))
                    {
                        wxupload = wechatResult.wxupload;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog($"WeChatUploadHelp 回调数据的用户ID与当前登记用户ID不相同，丢弃处理：");
                        return;
                    }
                    if (wxupload==1)
                    {
                        // StartNewBusiness runs on the socket's callback thread; only the
                        // navigation is marshalled to the UI.
                        UserInfoDmn.Instance.StartNewBusiness();
                        this.Dispatcher.BeginInvoke(new Action(()=>
                        {
                            // The branch condition must be set before OnNextRequest, so the step
                            // flow follows that branch.
                            ConditionNextSkip = "上传病例完成";
                            OnNextRequest();
                        }));
                    }
                }
            }));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closing here ends the callbacks when the page leaves the visual tree.
            HttpWebRevImp.Instance.Close();
        }
    }



}
