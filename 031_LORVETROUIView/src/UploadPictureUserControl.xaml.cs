/*
 * Moves a photo panel through capture, preview and upload by switching which buttons are shown or
 * enabled, and whether the hosted picture box or the preview image is visible. Clicks raise
 * bubbling routed events such as TakePhoto for an ancestor to handle. Results arrive as MVVM Light
 * messages with the tokens TakePhotoResult, UploadPhotoResult and StartUploadPhoto, registered
 * only while the control is loaded. Clicking a tagged thumbnail opens a popup with the full image
 * and its reason text.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// UploadPictureUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class UploadPictureUserControl : UserControl
    {
        public UploadPictureUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These events bubble, so one handler on any ancestor element can receive them from this
        /// control.
        /// </summary>
        public static readonly RoutedEvent TakePhotoEvent =
            EventManager.RegisterRoutedEvent("TakePhoto", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UploadPictureUserControl));

        public static readonly RoutedEvent ReTakePhotoEvent =
            EventManager.RegisterRoutedEvent("ReTakePhoto", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UploadPictureUserControl));

        public static readonly RoutedEvent UploadPhotoEvent =
            EventManager.RegisterRoutedEvent("UploadPhoto", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UploadPictureUserControl));

        public static readonly RoutedEvent ReUploadPhotoEvent =
            EventManager.RegisterRoutedEvent("ReUploadPhoto", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UploadPictureUserControl));

        public event RoutedEventHandler TakePhoto
        {
            add { base.AddHandler(TakePhotoEvent, value); }
            remove { base.RemoveHandler(TakePhotoEvent, value); }
        }
        public event RoutedEventHandler ReTakePhoto
        {
            add { base.AddHandler(ReTakePhotoEvent, value); }
            remove { base.RemoveHandler(ReTakePhotoEvent, value); }
        }
        public event RoutedEventHandler UploadPhoto
        {
            add { base.AddHandler(UploadPhotoEvent, value); }
            remove { base.RemoveHandler(UploadPhotoEvent, value); }
        }
        public event RoutedEventHandler ReUploadPhoto
        {
            add { base.AddHandler(ReUploadPhotoEvent, value); }
            remove { base.RemoveHandler(ReUploadPhotoEvent, value); }
        }
        /// <summary>
        /// 当作一个事件的代理，让附加依赖属性的这个事件能够直接使用。
        /// </summary>
        private static PropertyChangedCallback ProxyMethod(Action<UploadPictureUserControl, DependencyPropertyChangedEventArgs> targetMethod)
        {
            return (d, e) =>
            {
                var obj = d as UploadPictureUserControl;
                if (obj == null)
                {
                    return;
                }
                targetMethod(obj, e);
            };
        }

        private void Photo_Click(object sender, RoutedEventArgs e)
        {
            // Disabled so repeated taps cannot ask for more photos; ShowTakePhotoResult enables it
            // again.
            this.PhotoBtn.IsEnabled = false;
            TriggerEvent(TakePhotoEvent);
        }

        private void RePhoto_Click(object sender, RoutedEventArgs e)
        {
            // Returns to capture mode: the picture box host is shown again, and Upload stays
            // disabled until a new photo arrives.
            this.wfHost.Visibility = System.Windows.Visibility.Visible;
            this.PhotoBtn.Visibility = System.Windows.Visibility.Visible;
            this.UploadBtn.IsEnabled = false;
            this.RePhotoBtn.Visibility = System.Windows.Visibility.Hidden;
            TriggerEvent(ReTakePhotoEvent);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unregistering first means that a control loaded more than once, for example after
            // being removed and re-added, still gets each message only once.
            Messenger.Default.Unregister<BitmapImage>(this, "TakePhotoResult", this.ShowTakePhotoResult);
            Messenger.Default.Register<BitmapImage>(this, "TakePhotoResult", this.ShowTakePhotoResult);
            Messenger.Default.Unregister<bool>(this, "UploadPhotoResult", this.ShowUploadPhotoResult);
            Messenger.Default.Register<bool>(this, "UploadPhotoResult", this.ShowUploadPhotoResult);
            Messenger.Default.Unregister<object>(this, "StartUploadPhoto", this.StartUpload);
            Messenger.Default.Register<object>(this, "StartUploadPhoto", this.StartUpload);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops message delivery while the control is out of the tree; Loaded registers the
            // handlers again.
            Messenger.Default.Unregister<BitmapImage>(this, "TakePhotoResult", this.ShowTakePhotoResult);
            Messenger.Default.Unregister<bool>(this, "UploadPhotoResult", this.ShowUploadPhotoResult);
            Messenger.Default.Unregister<object>(this, "StartUploadPhoto", this.StartUpload);
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked Border's Tag must hold a Mode.PictureItem. An item with no ImageSource
            // opens nothing.
            var item = (sender as Border).Tag as Mode.PictureItem;
            if (item.ImageSource != null)
            {
                this.Popup.IsOpen = true;
                this.RecipeImg.Source = item.ImageSource;
                this.whyText.Text = item.Why;

                // Walks up from the popup's child to its PopupRoot, matched by the full type name
                // that ToString returns. The root is then sized to the main window's Height and
                // Width so the enlarged photo fills the window.
                DependencyObject parent = this.Popup.Child;
                do
                {
                    parent = VisualTreeHelper.GetParent(parent);//得到父节点
                    if (parent != null && parent.ToString() == "System.Windows.Controls.Primitives.PopupRoot")
                    {
                        var rootControl = parent as FrameworkElement;
                        var window = Application.Current.MainWindow;
                        rootControl.Height = window.Height;
                        rootControl.Width = window.Width;
                        break;
                    }

                } while (parent != null);
            }

        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Popup.IsOpen = false;
        }

        public void ShowTakePhotoResult(BitmapImage image)
        {
            // BeginInvoke runs the UI changes on the control's own thread, so the message can be
            // sent from any thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.preview.Source = image;
                this.wfHost.Visibility = System.Windows.Visibility.Collapsed;
                this.ReUploadBtn.IsEnabled = false;
                this.ReUploadBtn.Visibility = System.Windows.Visibility.Hidden;
                this.UploadBtn.Visibility = System.Windows.Visibility.Visible;
                this.UploadBtn.IsEnabled = true;
                this.PhotoBtn.Visibility = System.Windows.Visibility.Hidden;
                // Re-enables the button that Photo_Click disabled, but keeps it hidden until a
                // retake.
                this.PhotoBtn.IsEnabled = true;
                this.RePhotoBtn.Visibility = System.Windows.Visibility.Visible;
                this.RePhotoBtn.IsEnabled = true;
            }));
        }

        public void ShowUploadPhotoResult(bool result)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Success returns to capture mode with Upload disabled. Failure swaps Upload for
                // ReUpload and allows a retake.
                if (result)
                {
                    this.wfHost.Visibility = System.Windows.Visibility.Visible;
                    this.PhotoBtn.Visibility = System.Windows.Visibility.Visible;
                    this.PhotoBtn.IsEnabled = true;
                    this.UploadBtn.Visibility = System.Windows.Visibility.Visible;
                    this.UploadBtn.IsEnabled = false;
                    this.RePhotoBtn.IsEnabled = true;
                    this.RePhotoBtn.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    // After a failure UploadBtn is no longer visible, and StartUpload uses that to
                    // disable ReUploadBtn instead.
                    this.UploadBtn.Visibility = System.Windows.Visibility.Collapsed;
                    this.ReUploadBtn.Visibility = System.Windows.Visibility.Visible;
                    this.ReUploadBtn.IsEnabled = true;
                    this.RePhotoBtn.Visibility = System.Windows.Visibility.Visible;
                    this.RePhotoBtn.IsEnabled = true;
                }
            }));
        }

        /// <summary>
        /// Changes the controls directly, without the Dispatcher, so the StartUploadPhoto message
        /// must be sent on the UI thread. IsVisible is also false while the control itself is not
        /// shown, and in that case ReUploadBtn is the button disabled.
        /// </summary>
        public void StartUpload(object o)
        {
            this.RePhotoBtn.IsEnabled = false;
            if (this.UploadBtn.IsVisible)
            {
                this.UploadBtn.IsEnabled = false;
            }
            else
            {
                this.ReUploadBtn.IsEnabled = false;
            }
        }

        public void InitXaml()
        {
            // Puts the panel back in its first state, with the picture box shown and only Photo
            // usable. The preview image source is left as it is.
            this.PhotoBtn.IsEnabled = true;
            this.PhotoBtn.Visibility = System.Windows.Visibility.Visible;
            this.RePhotoBtn.Visibility = System.Windows.Visibility.Hidden;
            this.UploadBtn.Visibility = System.Windows.Visibility.Visible;
            this.UploadBtn.IsEnabled = false;
            this.ReUploadBtn.Visibility = System.Windows.Visibility.Hidden;
            this.wfHost.Visibility = System.Windows.Visibility.Visible;
        }

        public IntPtr GetPictureHandle()
        {
            // Returns the native window handle of the Windows Forms picture box. Reading Handle
            // creates that handle if it does not exist yet.
            return this.pictureBox.Handle;
        }

        void TriggerEvent(RoutedEvent re)
        {
            // The control is the event source, and the event bubbles up the element tree from
            // here.
            var reargs = new RoutedEventArgs(re);
            this.RaiseEvent(reargs);
        }

        private void UploadBtn_Click(object sender, RoutedEventArgs e)
        {
            TriggerEvent(sender == this.ReUploadBtn ? ReUploadPhotoEvent : UploadPhotoEvent);
        }
    }
}
