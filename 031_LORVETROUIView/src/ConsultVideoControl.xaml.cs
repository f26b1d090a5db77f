/*
 * Base for the consultation video panels. It ties a panel to the pharmacist call SDK callbacks and
 * to the "StartTalk" message, and leaves event handling, sizing and starting the talk to
 * subclasses. Start and Stop both end any current talk and leave the channel first, so each begins
 * from a clean state even when called twice. ConsultController stays null until a subclass assigns
 * it, which is why these calls are null-conditional.
 */
using BriviNex.VisualCall;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.Business;
using LORVETRO.Device.VideoSdk;
using GalaSoft.MvvmLight.Messaging;
using JalriNix;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View
{
    public class ConsultVideoControl : UserControl
    {
        public ConsultVideoControl()
        {
            
        }

        /// <summary>
        /// Changing the ratio only calls SetLocalSize, which does nothing here; a subclass override
        /// decides how the local view is sized.
        /// </summary>
        public static readonly DependencyProperty LocalToRemoteRationProperty = DependencyProperty.Register("LocalToRemoteRation", typeof(double), typeof(ConsultVideoControl), new PropertyMetadata((double)0.35714, new PropertyChangedCallback(OnLocalToRemoteRationChange)));

        //硬件接口
        public IOutConsultInterface ConsultController;
        protected IntPtr localView;
        protected IntPtr remoteView;

        public double LocalToRemoteRation
        {
            get
            {

                return (double)GetValue(LocalToRemoteRationProperty);

            }
            set
            {
                SetValue(LocalToRemoteRationProperty, value);
            }
        }

        private static void OnLocalToRemoteRationChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as ConsultVideoControl;
            if (control != null)
            {
                control.SetLocalSize();
            }

        }

        public static readonly DependencyProperty LocalVideoVisibilityProperty = DependencyProperty.Register("LocalVideoVisibility", typeof(Visibility), typeof(ConsultVideoControl), new PropertyMetadata(Visibility.Visible));

        public System.Windows.Visibility LocalVideoVisibility
        {
            get
            {
                return (Visibility)GetValue(LocalVideoVisibilityProperty);

            }
            set
            {
                SetValue(LocalVideoVisibilityProperty, value);
            }
        }


        private static void OnIsShowLocalVideoChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as ConsultVideoControl;
            if (control != null)
            {
                control.ShowLocalVideo(control.LocalVideoVisibility);
            }
        }



        protected virtual void SetLocalSize()
        { 
            
        }

        /// <summary>
        /// 正在开启视频
        /// </summary>
        public virtual void Start()
        {
            ConsultController?.FTEndTalk();
            ConsultController?.FTLeaveChannel();
            // Removing before adding keeps exactly one subscription however often Start runs;
            // because the handler is virtual, the subscribed delegate reaches the subclass
            // override.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
            // The same remove-then-add pattern for the StartTalk message, with this control as the
            // recipient.
            Messenger.Default.Unregister<string>(this, "StartTalk", new Action<string>(OnSatrtTalk));
            Messenger.Default.Register<string>(this, "StartTalk", new Action<string>(OnSatrtTalk));

            // Visibility is set through the dispatcher so that Start and Stop can run from an SDK
            // callback thread; the change happens after the method returns.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Visibility = Visibility.Visible;
            }), null);
        }
        /// <summary>
        /// 视频关闭
        /// </summary>
        public virtual void Stop()
        {
            ConsultController?.FTEndTalk();
            ConsultController?.FTLeaveChannel();
            // After Stop no SDK events reach this panel until Start runs again.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            Messenger.Default.Unregister<string>(this, "StartTalk", new Action<string>(OnSatrtTalk));

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Visibility = Visibility.Hidden;
            }), null);
        }

        public virtual void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        { 
            
        }
        
        public virtual void ShowLocalVideo(Visibility visibility)
        { 
            
        }

        /// <summary>
        /// Forwards the messenger message to the virtual StartTalk so that subclasses receive it.
        /// </summary>
        private void OnSatrtTalk(string msg)
        {
            StartTalk(msg);
        }

        public virtual void StartTalk(string msg)
        {
            Console.WriteLine("video startTalk");
        }
    }
}
