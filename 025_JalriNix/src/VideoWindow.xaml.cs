/*
 * A full-screen, borderless window that plays local video ads in a loop. The ads are the entries
 * with adMoudle 7 and a local path. The end or failure of each clip starts the next one, wrapping
 * to the first. Any mouse press stops playback, clears MainWindow.kADVideoWindow, starts the
 * default flow and closes the window. OpenVideo closes at once when there is nothing to play.
 */
using LORVETRO.Flow.FlowControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JalriNix
{
    /// <summary>
    /// VideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VideoWindow : Window
    {
        /// <summary>
        /// Index of the next clip to play; it wraps to 0 when it reaches the list count.
        /// </summary>
        private int play_index = 0;
        private List<ADInfoRes> adList = new List<ADInfoRes>();
        public VideoWindow()
        {
            InitializeComponent();
            WindowState = WindowState.Maximized;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            this.MouseDown += new MouseButtonEventHandler(VideoWindow_MouseDown);
            // Manual states mean playback starts only through Play and stops only through Stop.
            mediaElement.LoadedBehavior = MediaState.Manual;
            mediaElement.UnloadedBehavior = MediaState.Manual;
            mediaElement.MediaEnded += new RoutedEventHandler(mediaElement_MediaEnded);
            // Failures use the ended handler, so a broken file is skipped and the next clip plays.
            mediaElement.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(mediaElement_MediaEnded);
        }

        void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With three clips, index 3 wraps to 0 before being used and then advances to 1.
                if (play_index >= adList.Count) play_index = 0;
                mediaElement.Source = new Uri(adList[play_index++].localPath, UriKind.RelativeOrAbsolute);
                mediaElement.Play();
            }
            catch (Exception ex) { App.OSSLog.Info(ex.ToString()); }
        }

        void VideoWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                StopVideo();
                MainWindow.kADVideoWindow = null;
                SyreTia.Log.PelveNo.Instance.WriteLog(string.Format("用户点击广告窗口，停止播放广告!"), SyreTia.Log.PelveNoTypeEnum.Common);
                FlowDriverManager.Instance.StartDefaultWhenTimeOut();
                this.Close();
            }
            catch (Exception ex) { App.OSSLog.Info(ex.Message); }
        }

        public void OpenVideo()
        {
            // The emptiness check is on AdList, but the clips are taken from AdNotImageList.
            if (ADHelper.AdList == null || ADHelper.AdList.Count == 0)
            {
                MainWindow.kADVideoWindow = null;
                Close();
            }
            else
            {
                if (adList.Count == 0)
                {
                    // Filled only while the list is empty, so later calls keep the first selection
                    // and the current index.
                    adList = ADHelper.AdNotImageList.FindAll(a => a.adMoudle == 7 && !string.IsNullOrEmpty(a.localPath));
                }
                try
                {
                    // No matching clip: the shared reference is cleared and the window closes
                    // without playing.
                    if (adList.Count == 0)
                    {
                        MainWindow.kADVideoWindow = null;
                        Close();
                        return;
                    }

                    if (play_index >= adList.Count) play_index = 0;
                    mediaElement.Source = new Uri(adList[play_index++].localPath, UriKind.RelativeOrAbsolute);
                    mediaElement.Play();
                }
                catch (Exception ex) { App.OSSLog.Info(ex.ToString()); }
            }

        }

        public void StopVideo()
        {
            try
            {
                mediaElement.Stop();
            }
            catch (Exception ex) { App.OSSLog.Info(ex.ToString()); }
        }

    }
}
