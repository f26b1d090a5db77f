/*
 * Shows one of two QR code images in a popup, with a queue count and an expected time, all held in
 * dependency properties so they can be bound. ShowStatus picks what is visible: 1 shows the first
 * code, 2 the second, and any other value hides the control and closes the popup. The Source1 and
 * Source2 callbacks push new images straight into their Image elements, and the ShowStatus
 * callback reassigns the matching source when it opens the popup. A close button raises the
 * bubbling CloseClick routed event, which carries the click time.
 */
using SyreTia.Log;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.Home
{
    public partial class QrCodeControl : UserControl, IComponentConnector
    {
        public QrCodeControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 二维码setSource时，需要同时setting ShowStatus=1或ShowStatus=2，分左右二维码来展示
        /// </summary>
        public static readonly DependencyProperty ShowStatusProperty = DependencyProperty.Register("ShowStatus", typeof(int), typeof(QrCodeControl), new PropertyMetadata(0, new PropertyChangedCallback(ShowStatusChange)));
        /// <summary>
        /// 二维码展示状态 0不展示，1左二维码 ，2右二维码
        /// </summary>
        public int ShowStatus
        {
            get
            {
                return (int)GetValue(ShowStatusProperty);
            }
            set
            {
                this.SetValue(ShowStatusProperty, value);
            }
        }

        /// <summary>
        /// WPF calls this only when the value really changes. Setting the same status again does
        /// nothing, so reopening the popup needs a change such as 1, then 0, then 1.
        /// </summary>
        private static void ShowStatusChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                QrCodeControl control = sender as QrCodeControl;
                if (control != null)
                {
                    if (control.ShowStatus == 1)
                    {
                        control.qrcode_1.Source = control.Source1;

                        control.ScanModePopupGrid_1.Visibility = Visibility.Visible;
                        control.ScanModePopupGrid_2.Visibility = Visibility.Collapsed;
                        control.Visibility = Visibility.Visible;
                        control.qrcode_poput.IsOpen = true;
                    }
                    else if (control.ShowStatus == 2)
                    {
                        // Clearing first makes the next assignment a real change, even when
                        // Source2 is the object already shown.
                        control.qrcode_2.Source = null;
                        control.qrcode_2.Source = control.Source2;


                        control.ScanModePopupGrid_1.Visibility = Visibility.Collapsed;
                        control.ScanModePopupGrid_2.Visibility = Visibility.Visible;
                        control.Visibility = Visibility.Visible;
                        control.qrcode_poput.IsOpen = true;
                    }
                    else
                    {
                        // Covers 0 and any value other than 1 or 2, such as 3 or -1.
                        control.ScanModePopupGrid_1.Visibility = Visibility.Collapsed;
                        control.ScanModePopupGrid_2.Visibility = Visibility.Collapsed;
                        control.Visibility = Visibility.Collapsed;
                        control.qrcode_poput.IsOpen = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the updates above is logged and swallowed, so the control
                // keeps whatever partial state it had reached.
                PelveNo.Instance.WriteLog("咨询中二维码 异常", ex);
            }
        }
        /// <summary>
        /// 二维码源
        /// </summary>
        public static readonly DependencyProperty Source1Property = DependencyProperty.Register("Source1", typeof(ImageSource), typeof(QrCodeControl), new PropertyMetadata(null, new PropertyChangedCallback(Source1Change)));
        public ImageSource Source1
        {
            get
            {
                return (ImageSource)GetValue(Source1Property);
            }
            set
            {
                this.SetValue(Source1Property, value);
            }
        }
        private static void Source1Change(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            QrCodeControl control = sender as QrCodeControl;
            if (control != null)
            {
                // Updates the first image even while the control is hidden, so the next ShowStatus
                // of 1 shows it at once.
                control.qrcode_1.Source = control.Source1;
            }
        }

        public static readonly DependencyProperty Source2Property = DependencyProperty.Register("Source2", typeof(ImageSource), typeof(QrCodeControl), new PropertyMetadata(null, new PropertyChangedCallback(Source2Change)));
        public ImageSource Source2
        {
            get
            {
                return (ImageSource)GetValue(Source2Property);
            }
            set
            {
                this.SetValue(Source2Property, value);
            }
        }
        private static void Source2Change(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            QrCodeControl control = sender as QrCodeControl;
            if (control != null)
            {
                control.qrcode_2.Source = control.Source2;
            }
        }
        /// <summary>
        /// 排队数
        /// </summary>
        public static readonly DependencyProperty QueueCountProperty = DependencyProperty.Register("QueueCount", typeof(int), typeof(QrCodeControl), new PropertyMetadata(0, new PropertyChangedCallback(QueueCountChange)));
        public int QueueCount
        {
            get
            {
                return (int)GetValue(QueueCountProperty);
            }
            set
            {
                this.SetValue(QueueCountProperty, value);
            }
        }
        private static void QueueCountChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            QrCodeControl control = sender as QrCodeControl;
            if (control != null)
            {
                // Shown as the plain integer, with no unit or formatting added.
                control.queueCount.Text = control.QueueCount.ToString();
            }
        }
        /// <summary>
        /// Writes both numbers from their current property values at once; the per-property
        /// callbacks each update one of them.
        /// </summary>
        private static void SetCountAndTime(QrCodeControl control)
        {
            control.queueCount.Text = control.QueueCount.ToString();
            control.expectTime.Text = control.ExpectTime.ToString();
        }

        /// <summary>
        /// 预计时间
        /// </summary>
        public static readonly DependencyProperty ExpectTimeProperty = DependencyProperty.Register("ExpectTime", typeof(int), typeof(QrCodeControl), new PropertyMetadata(0, new PropertyChangedCallback(ExpectTimeChange)));
        public int ExpectTime
        {
            get
            {
                return (int)GetValue(ExpectTimeProperty);
            }
            set
            {
                this.SetValue(ExpectTimeProperty, value);
            }
        }
        private static void ExpectTimeChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            QrCodeControl control = sender as QrCodeControl;
            if (control != null)
            {
                control.expectTime.Text = control.ExpectTime.ToString();
            }
        }


        /// <summary>
        /// 关闭按钮
        /// </summary>
        public static readonly RoutedEvent CloseClickRoutedEvent = EventManager.RegisterRoutedEvent(
            "CloseClick", RoutingStrategy.Bubble, typeof(EventHandler<ReportTimeRoutedEventArgs>), typeof(QrCodeControl));
        /// <summary>
        /// Handlers are stored on the routed event, and because the event bubbles, an ancestor
        /// element can also handle it.
        /// </summary>
        public event RoutedEventHandler CloseClick
        {
            add
            {
                this.AddHandler(CloseClickRoutedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CloseClickRoutedEvent, value);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The source is this control rather than the inner button, so handlers see the QR code
            // control as e.Source.
            ReportTimeRoutedEventArgs ae = new ReportTimeRoutedEventArgs(CloseClickRoutedEvent, this);
            // Local time of the click, taken before raising, so every handler reads the same
            // value.
            ae.ClickTime = System.DateTime.Now;

            this.RaiseEvent(ae);
        }
    }
    /// <summary>
    /// Routed event arguments that add the time the close button was pressed.
    /// </summary>
    class ReportTimeRoutedEventArgs : RoutedEventArgs
    {
        public ReportTimeRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {

        }
        public DateTime ClickTime
        {
            get;
            set;
        }
    }
}
