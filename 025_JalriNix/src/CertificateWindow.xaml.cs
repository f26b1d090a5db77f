/*
 * Collects a doctor's "reg" and "com" images into ImageList, which the ListBox shows as
 * thumbnails, and pages through them while showing the selected one large. When
 * DoctorListDmn.Instance.isGetYiBaoDoctor() is true, the constructor uses the regPic already held
 * on DoctorInfo. Otherwise it calls pcGetProveData and loads regPic and then comPic.
 * AddPicUrlsToImageList adds an empty ImagePair for each URL at once, then loads each image
 * through the cache on a worker thread. The matching pair is filled on the UI thread, and
 * ImagePair's change notification updates the bound Image controls. The paging buttons are visible
 * only while the list holds more than one entry.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using DradaRio;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalriNix
{
    /// <summary>
    /// Interaction logic for CertificateWindow.xaml
    /// </summary>
    public partial class CertificateWindow : Window
    {
        private DoctorInfo doctor { set; get; }

        public CertificateWindow(DoctorInfo d)
        {
            InitializeComponent();
            doctor = d;
            ImageList = new ObservableCollection<ImagePair>();
            // The window is its own DataContext so the XAML can bind ImageList, which was created
            // just before.
            this.DataContext = this;
            if (DradaRio.Doctor.DoctorListDmn.Instance.isGetYiBaoDoctor())
            {
                AddPicUrlsToImageList(doctor.regPic,"reg");
                return;
            }

            // 获取资质图片
            GetProveDataResponseParam pGetProveDataResponseParam = null;
            // Synchronous call inside the constructor; a nonzero return is logged and leaves the
            // list empty.
            int iRet = APPMWebService.GetInstance().pcGetProveData(d.account,d.hospitalId, ref pGetProveDataResponseParam);
            if (iRet != 0)
            {
                App.OSSLog.Info(string.Format("pcGetProveData failed,rtv:{0}", iRet));
                return;
            }                
            else
            {
                if (pGetProveDataResponseParam == null)
                    return;

                // Runs while the list is still empty, so the buttons start hidden; every finished
                // load calls it again.
                ShowPageButton();
                // 加载图片
                AddPicUrlsToImageList(pGetProveDataResponseParam.regPic, "reg");
                AddPicUrlsToImageList(pGetProveDataResponseParam.comPic, "com");
            }
        }

        /// <summary>
        /// 处理医保专用方法
        /// </summary>
        /// <param name="regPic"></param>
        /// <returns></returns>
        private string[] getYibaoPics(string regPic)
        {
            // Returns null for empty input; otherwise splits on '?', the same separator
            // AddPicUrlsToImageList uses.
            if (string.IsNullOrEmpty(regPic)) return null;
            return regPic.Split('?');
        }

        private void ShowPageButton()
        {
            // Hidden rather than Collapsed keeps the Auto side columns at their width, so the
            // preview does not shift.
            if (ImageList.Count > 1)
            {
                LeftButton.Visibility = RightButton.Visibility = Visibility.Visible;
            }
            else
            {
                LeftButton.Visibility = RightButton.Visibility = Visibility.Hidden;
            }
        }

        private void AddPicUrlsToImageList(string urlString, string baseKey)
        {
            if (!string.IsNullOrEmpty(urlString))
            {
                string pattern = @"^http(.*?)://(.+?)/(.*)$";
                Match m1 = Regex.Match(urlString, pattern);
                string baseUrl = "";
                if (m1.Success)
                {
                    baseUrl = string.Format("http" + m1.Groups[1].Value + "://" + m1.Groups[2].Value + "/");
                }

                var urls = urlString.Split('?');
                if (urls != null && urls.Count() > 0)
                {
                    int keyCount = 0;
                    foreach (var url in urls)
                    {
                        if (string.IsNullOrEmpty(url))
                        {
                            continue;
                        }
                        Match m2 = Regex.Match(url, pattern);
                        string fullUrl = null;
                        // The key is account, then baseKey, then index, so "reg" and "com" entries
                        // differ. keyCount advances only for non-empty entries.
                        string key = doctor?.account + baseKey + keyCount.ToString();

                        if (m2.Success)
                        {
                            fullUrl = url;
                        }
                        else
                        {
                            fullUrl = baseUrl + url;
                        }

                        // The empty placeholder is added first, so the list keeps URL order
                        // whichever load finishes first.
                        ImageList.Add(new ImagePair(key, null));

                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            BitmapImage image = null;

                            image = GetImage(key, fullUrl);
                            // Freezing lets a BitmapImage created on the worker thread be used on
                            // the UI thread.
                            image?.Freeze();

                            DispatcherHelper.CheckBeginInvokeOnUI(
                            () =>
                            {
                                // Matches by key, not by index; every pair with that key receives
                                // the image, which may be null if loading failed.
                                foreach (var pair in ImageList)
                                {
                                    if (pair.Key.Equals(key))
                                    {
                                        pair.Source = image;
                                    }
                                }
                                ShowPageButton();
                            });
                        });
                        keyCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread. It tries the cache first, and on a miss it downloads and saves
        /// to the cache only when the download succeeds. It returns null for an empty key or url,
        /// or when both steps fail.
        /// </summary>
        public BitmapImage GetImage(string key, string url)
        {
            BitmapImage image = null;
            if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(key))
            {
                if (!DradaRio.ImageCache.Instance.GetImage(url,out image, true))
                {
                    if (DradaRio.ImageCache.Instance.DownloadImage(url, out image))
                    {
                        DradaRio.ImageCache.Instance.SaveImage(url, image, true);
                    }
                }
            }
            return image;
        }

        public System.Collections.ObjectModel.ObservableCollection<ImagePair> ImageList { get; set; }
        
        /// <summary>
        /// Copies the owner's size or maximized state and sets a 30% black Border behind the
        /// content. The Border has no size set, so it stretches over the whole grid.
        /// </summary>
        public Nullable<bool> ShowDialog()
        {
            var content = Content as FrameworkElement;
            content.Width = Width;
            content.Height = Height;

            this.Owner = this.Owner ?? App.Current.MainWindow;

            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }

            var rect = new Border()
            {
                Background = Brushes.Black,
                Opacity = 0.3,
            };

            rect.MouseUp += (s,e) => Close(); // 点击灰色区域关闭窗口
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(rect);
            grid.Children.Add(content);
            Content = grid;
            return base.ShowDialog();
        }

        /// <summary>
        /// Hides Window.Show and builds the same overlay as ShowDialog, without modality.
        /// </summary>
        public new void Show()
        {
            var content = Content as FrameworkElement;
            content.Width = Width;
            content.Height = Height;

            this.Owner = this.Owner ?? App.Current.MainWindow;

            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }

            var rect = new Border()
            {
                Background = Brushes.Black,
                Opacity = 0.3,
            };

            rect.MouseUp += (s, e) => Close(); // 点击灰色区域关闭窗口
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(rect);
            grid.Children.Add(content);
            Content = grid;
            base.Show();
        }

        private void Left_Click(object sender, RoutedEventArgs e)
        {
            // From the first item, or with nothing selected (index -1), it wraps to the last item;
            // with an empty list maxIndex is -1, which leaves nothing selected.
            int maxIndex = ImageList.Count - 1;
            if (listbox.SelectedIndex <= 0)
            {
                listbox.SelectedIndex = maxIndex;               
            }
            else
            {
                listbox.SelectedIndex--;
            }
        }

        private void Right_Click(object sender, RoutedEventArgs e)
        {
            // From the last item it wraps to 0; with nothing selected, -1 is below maxIndex, so
            // the increment selects index 0.
            int maxIndex = ImageList.Count - 1;
            if (listbox.SelectedIndex >= maxIndex)
            {
                listbox.SelectedIndex = 0;
            }
            else
            {
                listbox.SelectedIndex++;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Unhooks the ListBox from ImageList before the window closes.
            listbox.ItemsSource = null;
            Close();
        }
    }

    /// <summary>
    /// 存储相册中图片的结构体类型
    /// </summary>
    public class ImagePair : ObservableObject
    {
        private string key;
        private ImageSource source;

        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                RaisePropertyChanged(() => Key);
            }
        }

        public ImagePair(string key, ImageSource source)
        {
            this.Key = key;
            this.Source = source;
        }

        /// <summary>
        /// Raises change notification because the worker fills Source after the pair is already
        /// bound in the list; without it the thumbnail and the preview would stay empty.
        /// </summary>
        public ImageSource Source
        {
            get{ return source;  }
            set
            {
                source = value;
                RaisePropertyChanged(() => Source);
            }
        }
    }
}
