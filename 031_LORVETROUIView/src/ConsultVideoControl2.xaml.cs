/*
 * Follows the same session flow as the other video panel, but joins the channel as soon as the
 * consultation-start event arrives. That event's JSON supplies videoType, which picks the SDK
 * object, and channelId. A signalling success then starts the talk into the local and remote
 * picture boxes, and end, timeout or error events call Stop. All other events are only logged.
 */
using BriviNex.VisualCall;
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Device.VideoSdk;
using DradaRio;
using DradaRio.Business;
using LORVETRO.Trade;
using GalaSoft.MvvmLight.Messaging;
using JalriNix;
using System;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// 七益云ConsultVideoControl.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultVideoControl2 : ConsultVideoControl
    {
        public ConsultVideoControl2()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        public override void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            // Queued to the dispatcher so that SDK callbacks from other threads use the controller
            // and picture boxes on the UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                    if (callbackData != null)
                    {
                        if (callbackData.PEvent != PharmacistEvent.CE_UPDATE_LIVE_VIDEO)
                            PelveNo.Instance.WriteLog(string.Format("ConsultVideoControl.xaml.cs  callbackData.PEvent=={0}", callbackData.PEvent));
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("ConsultVideoControl.xaml.cs  callbackData==null");
                    }

                    if (callbackData.PEvent == PharmacistEvent.CE_CONN_SUES) //信令成功
                    {
                        StartTalk(null);
                    }
                    else if (callbackData.PEvent == PharmacistEvent.CE_START_CONSULTATION)
                    {
                        //接收到发起会诊
                        ConsultBusinessRecJsonData recData = JsonDeal.JsonToObject<ConsultBusinessRecJsonData>(callbackData.json_val);
                        
                        // The device id joins store id and machine id with a dash, e.g. "S01" and
                        // "M7" give "S01-M7"; this step assigns ConsultController, which StartTalk
                        // needs.
                        ConsultController = FTOutConsultImp.GetSdkObj(recData.videoType);
                        ConsultController.FTJoinChannel(recData.channelId, RequestCachData.Instance.storeID + "-" + RequestCachData.Instance.MacId, "");
                    }
                    else if (callbackData.PEvent == PharmacistEvent.CE_NORMAL_STOP_CONSULTATION) //医生端结束
                    {
                        // Any ending event stops the session and unsubscribes, so later events are
                        // ignored until Start runs again.
                        this.Stop();
                    }
                    else if (callbackData.PEvent == PharmacistEvent.CE_DEVICE_STOP_CONSULTATION) //设备端停止会诊
                    {
                        this.Stop();
                    }
                    else if (callbackData.PEvent == PharmacistEvent.CE_TIMEOUT_OF_CONSULTATION) //会诊超时
                    {
                        this.Stop();
                    }
                    else if (callbackData.PEvent == PharmacistEvent.CE_ERROR) //出错
                    {
                        this.Stop();
                    }
            }), null);
        }
        
        public override void Start()
        {
            base.Start();
            ConsultManager.Instance.SetVideoParentControl(this);

            // The base Start already subscribed this override, so removing it first keeps a single
            // subscription.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
        }
        public override void Stop()
        {
            base.Stop();

            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
        }
        public override void StartTalk(string msg)
        {
            base.StartTalk(msg);

            // The handles are read on the UI thread because the picture boxes are Windows Forms
            // controls hosted in WPF.
            this.Dispatcher.BeginInvoke(new Action(() => {
                Console.WriteLine(string.Format("video2 startTalk {0} {1}", local.Handle, remote.Handle));
                var result = ConsultController.FTStartTalk(local.Handle, remote.Handle);

                Console.WriteLine(string.Format("video2 startTalk end {0}", result));

            }), null);
        }

    }
}
