/*
 * A window placed at the top-left corner that loads a hospital's credential page from a URL passed
 * to the constructor. Its size is chosen once, at construction. A non-zero MainWindow.kLocalMYL
 * gives 1080×700. Otherwise the primary screen width decides between 1366×768 and 1024×768. On
 * load, the page is loaded into webService. An empty URL or any navigation exception is logged and
 * shown as error text.
 */
using SyreTia.Log;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// InternetHospitalQualification.xaml 的交互逻辑
    /// </summary>
    public partial class InternetHospitalQualification : Window
    {
        #region

        /// <summary>
        /// Only the constructor that takes a URL sets this. With the parameterless constructor it
        /// stays null, and loading shows the error text.
        /// </summary>
        private string url { get; set; }

        #endregion

        public InternetHospitalQualification()
        {
            InitializeComponent();
        }

        public InternetHospitalQualification(string url, string title = null)
        {
            InitializeComponent();
            this.url = url;
            // A null or empty title keeps whatever text the XAML gives.
            if (!string.IsNullOrEmpty(title))
                this.title.Text = title;
            //设置弹框显示位置
            this.Top = 0;
            this.Left = 0;
            // kLocalMYL is checked before the screen width, so a non-zero value gives 1080×700 on
            // any screen.
            if (MainWindow.kLocalMYL != 0)
            {
                this.Width = 1080;
                this.Height = 700;
            }
            else if (SystemParameters.PrimaryScreenWidth >= 1366)
            {
                //设置弹框大小与医院页面大小一致
                this.Width = 1366;
                this.Height = 768;
            }
            else
            {
                this.Width = 1024;
                this.Height = 768;
            }
        }

        #region Private Methods

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any previous error is cleared and collapsed before navigating.
                ShowErrorText("", false);
                // new Uri throws for relative or malformed text. The catch logs the URL and shows
                // the error.
                if (!string.IsNullOrEmpty(url))
                    webService.Navigate(new Uri(url));
                else
                {
                    PelveNo.Instance.WriteLog("InternetHospitalQualification loaded url==null");
                    ShowErrorText("获取医院资质失败!", true);
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("InternetHospitalQualification loaded url==" + url, ex);
                ShowErrorText("获取医院资质失败!", true);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// By default the text is shown. Passing false collapses it, so it takes no layout space.
        /// </summary>
        private void ShowErrorText(string errorStr, bool isVisible = true)
        {
            errorText.Text = errorStr;
            errorText.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void navimenu_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops the window from being dragged when a touch pan
            // reaches a boundary.
            e.Handled = true;
        }
        #endregion
    }
}
