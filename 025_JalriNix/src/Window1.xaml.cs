/*
 * Plays a full-screen slideshow of locally stored ads and closes it on any mouse click. The
 * constructor picks the ads whose module is 7 and that have a local path, shows the first one at
 * once, and starts a timer. Each timer tick swaps the content control's `Content` for a new
 * `Picture`, wrapping back to the first ad after the last. `ListTransitionSelector` picks the
 * animation that plays between the old and new content.
 */
using SyreTia;
using SyreTia.Log;
using SyreTia.Utility;
using log4net;
using Newtonsoft.Json;
using PixelLab.Wpf.Transitions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace JalriNix
{
    public partial class Window1 : Window
    {
        /// <summary>
        /// Replaced in the constructor by the filtered copy. `img_index` always points at the next
        /// ad to show, not the one on screen.
        /// </summary>
        public List<ADInfoRes> adList = new List<ADInfoRes>();
        private DispatcherTimer frame_timer;
        private int img_index;
        private int img_count;
        private int s_index;
        private List<object> selector_list;

        public Window1()
        {
            InitializeComponent();
            selector_list = new List<object>();
            List<object> list = new List<object>();
            // The resource array is read as (forward, backward) pairs, so element 0 pairs with 1,
            // 2 with 3, and so on. Each pair becomes one selector in `selector_list`.
            Transition[] transitions = (Transition[])this.FindResource("ForwardBackTransitions");
            for (int i = 0; i < transitions.Length; i += 2)
            {
                // The shared list is empty and nothing adds to it, so both `IndexOf` calls return
                // -1. The selector therefore always returns the backward transition of its pair.
                ListTransitionSelector select = new ListTransitionSelector(transitions[i], transitions[i + 1], list);
                selector_list.Add(select);
            }

            //获取当前图片
            adList.Clear();
            // Ads without a local path are dropped, so every `Picture` built below gets a
            // non-empty path.
            adList = ADHelper.AdList.FindAll(a => a.adMoudle == 7 && !string.IsNullOrEmpty(a.localPath));
            img_count = adList.Count;
            img_index = 0;
            s_index = 0;
            WindowState = WindowState.Maximized;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;

            frame_timer = new DispatcherTimer();
            frame_timer.Tick += new EventHandler(frame_timer_Tick);
            // The tick period comes from `MainWindow` in seconds. The first ad is shown before the
            // timer starts, so each later ad stays up for one full interval.
            frame_timer.Interval = TimeSpan.FromSeconds(MainWindow.kLockScreenAdInterval);

            this.MouseDown += Window1_MouseDown;

            // Shows ad 0 at once and advances the index to 1, so the first tick shows the second
            // ad.
            test.Content = new Picture(adList[img_index].localPath);
            img_index++;
            frame_timer.Start();
        }

        /// <summary>
        /// Any mouse button ends the slideshow. It clears `MainWindow`'s static window reference
        /// and asks the flow driver to start its default flow before closing. An exception is only
        /// logged, and then the window stays open.
        /// </summary>
        private void Window1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MainWindow.AdvertisingWindow = null;
                PelveNo.Instance.WriteLog("用户点击广告窗口，停止播放广告!", PelveNoTypeEnum.Normal);
                LORVETRO.Flow.FlowControl.FlowDriverManager.Instance.StartDefaultWhenTimeOut();
                frame_timer.Stop();
                this.Close();
            }
            catch(Exception ex)
            {
                App.OSSLog.Info(ex.Message);
            }
        }

        private void frame_timer_Tick(object sender, EventArgs e)
        {
            test.TransitionSelector = (TransitionSelector)selector_list[0];
            // Wraps before indexing. For example, with 3 ads the constructor shows 0 and ticks
            // show 1 and 2. At the next tick `img_index` is 3, `3 + 1 > 3` resets it to 0, and the
            // cycle repeats.
            if (img_index + 1 > img_count)
                img_index = 0;
            if (s_index + 1 > 2)
                s_index = 0;

            test.Content = new Picture(adList[img_index].localPath);
            s_index++;
            img_index++;
        }
    }

    class ListTransitionSelector : TransitionSelector
    {
        private Transition _forward;
        private Transition _backward;
        private IList _list;
        public ListTransitionSelector(Transition forward, Transition backward, IList list)
        {
            _forward = forward;
            _backward = backward;
            _list = list;
        }
        /// <summary>
        /// Compares the positions of both contents in the stored list. A later position picks
        /// forward, and anything else picks backward, including equal positions or both being
        /// absent (-1).
        /// </summary>
        public override Transition SelectTransition(Object oldContent, Object newContent)
        {
            int oldIndex = _list.IndexOf(oldContent);
            int newIndex = _list.IndexOf(newContent);
            return (newIndex > oldIndex ? _forward : _backward);
        }
    }

    class Picture
    {
        private readonly string _uri;
        public Picture(string uri)
        {
            _uri = uri;
        }
        public string Uri
        {
            get { return _uri; }
        }
    }

}
