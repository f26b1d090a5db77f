/*
 * Shows the document-camera preview used to photograph documents. When loaded it checks the
 * DirectShow video inputs and starts the camera into the picture handle of uploadUserControl, and
 * unloading stops it again. Reset clears that control and the view model's pictures, and Back
 * returns the main frame to the home page, which holds the consult page.
 */
using LORVETRO.Device.VideoSdk;
using LORVETRO.Trade;
using JalriNix.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JalriNix.Home
{
    /// <summary>
    /// UploadPictureControl.xaml 的交互逻辑
    /// </summary>
    public partial class UploadPictureControl : UserControl
    {
        public UploadPictureControlVM VM;
        public UploadPictureControl()
        {
            InitializeComponent();
            // Read from DataContext right after InitializeComponent, so it is null unless the XAML
            // set an UploadPictureControlVM. Reset guards with ?. for that case.
            VM = this.DataContext as UploadPictureControlVM;
        }
             
        /// <summary>
        /// 返回按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.MainFrame.Content = MainWindow.kHomePage;
         }

        /// <summary>
        /// 控件Loaded事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var filter = new AForge.Video.DirectShow.FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice);
            
            // Fewer than two video inputs counts as no camera. Exactly two also counts as none if
            // one of them is named VDeskCam. With three or more inputs the start is tried without
            // any name check.
            if (filter.Count <= 2)
            {
                if (filter.Count < 2)
                {
                    MainWindow.kPromptBox.SetPromptText("未找到抓拍仪");
                    return;
                }
                else
                {
                    foreach (AForge.Video.DirectShow.FilterInfo itemFilt in filter)
                    {
                        if (itemFilt.Name == "VDeskCam")
                        {
                            MainWindow.kPromptBox.SetPromptText("未找到抓拍仪");
                            return;
                        }
                    }
                }
            }

            int ret = ConsultSdk.CustomPhotoStartProxy(uploadUserControl.GetPictureHandle(), 1280, 1024, 5);
            // A negative return from the start call means failure; the code is written to the
            // console and the user is prompted.
            if (ret < 0)
            {
                Console.WriteLine("打开抓拍仪失败" + ret);
                MainWindow.kPromptBox.SetPromptText("启动抓拍仪失败");
            }
        }

        /// <summary>
        /// 控件卸载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Called on every unload, even when Loaded returned early or the start failed.
            ConsultSdk.CustomPhotoStop();
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            uploadUserControl.InitXaml();
            VM?.ResetPictures();
        }

    }
}
