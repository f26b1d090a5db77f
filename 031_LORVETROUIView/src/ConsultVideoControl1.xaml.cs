/*
 * Runs one remote consultation video session, handling every SDK callback on the UI thread. A
 * custom doctor message with command 1 picks the SDK and joins the channel. A signalling success
 * then starts the talk into two Windows Forms picture boxes. Any end, timeout or error event stops
 * the panel. The calls must come in order: Start to subscribe, then a join through CE_CUSTOM_MSG
 * to assign ConsultController, then CE_CONN_SUES, because StartTalk uses the controller directly.
 */
using BriviNex.Manager;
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
    /// 百度ConsultVideoControl.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultVideoControl1 : ConsultVideoControl
    {
        public ConsultVideoControl1()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        public override void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            // All handling is queued to the dispatcher so the controller and picture boxes are
            // used on the UI thread; every event except CE_UPDATE_LIVE_VIDEO is logged first.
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
                        Console.WriteLine("");
                        // The consultation data is only stored here for other code; joining the
                        // channel waits for the custom message handled below.
                        ConsultBusinessRecJsonData recData = JsonDeal.JsonToObject<ConsultBusinessRecJsonData>(callbackData.json_val);
                        ConsultBusinessDmn.Instance.RecData = recData;
                    }
                    else if (callbackData.PEvent == PharmacistEvent.CE_CUSTOM_MSG)
                    {
                        //收到医生端发起心跳，或者医生端发送了开始视频 
                        if (!string.IsNullOrEmpty(callbackData?.json_val))
                        {
                            try
                            {
                                var msg = JsonDeal.JsonToObject<FTDoctorRsp<string>>(callbackData.json_val);
                                if (msg != null)
                                {
                                    PelveNo.Instance.WriteLog(string.Format("ConsultVideoControl.xaml.cs  PharmacistEvent.CE_CUSTOM_MSG  cmdType=={0}", msg.cmdType));
                                    // Command 1 starts video: videoType selects the SDK object,
                                    // and the device joins msg.channelId under an id built from
                                    // store and machine, e.g. store "S01" and machine "M7" give
                                    // "S01-M7".
                                    if (msg.cmdType == 1)//开始视频
                                    {
                                        ConsultController = FTOutConsultImp.GetSdkObj(msg.videoType);
                                        ConsultController.FTJoinChannel(msg.channelId, RequestCachData.Instance.storeID + "-" + RequestCachData.Instance.MacId, "");
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // Unreadable JSON or a failing SDK call is logged, and the panel
                                // stays as it was.
                                PelveNo.Instance.WriteLog("ConsultVideoControl.xaml.cs  PharmacistEvent.CE_CUSTOM_MSG ", ex);
                            }
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("ConsultVideoControl.xaml.cs  PharmacistEvent.CE_CUSTOM_MSG  string.IsNullOrEmpty(callbackData?.json_val)==true");
                            return;
                        }
                    }
                    else if (callbackData.PEvent == PharmacistEvent.CE_NORMAL_STOP_CONSULTATION) //医生端结束
                    {
                        // All four end events go through Stop, which ends the talk, leaves the
                        // channel and unsubscribes, so later events are ignored until Start.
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
            // Hands this panel to ConsultManager after the base Start has reset the call state.
            ConsultManager.Instance.SetVideoParentControl(this);

            // The base Start already subscribed this same virtual method, so removing it first
            // still leaves a single subscription.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
        }
        public override void Stop()
        {
            base.Stop();

            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
        }

        public override void ShowLocalVideo(Visibility visibility)
        {
        }
        public override void StartTalk(string msg)
        {
            base.StartTalk(msg);

            // The picture boxes' native handles are read on the UI thread and passed to
            // FTStartTalk as the local and remote windows.
            this.Dispatcher.BeginInvoke(new Action(() => {
                Console.WriteLine(string.Format("video1 startTalk {0} {1}", local.Handle, remote.Handle));
                var result=ConsultController.FTStartTalk(local.Handle, remote.Handle);

                Console.WriteLine(string.Format("video1 startTalk end {0}", result));

            }), null);
        }

    }
}
