/*
 * About page that fills its logos, QR code, tips and company lines from AppDmn picture keys. It
 * shows the store name and version and runs a one-second clock while it is loaded.
 */
using SyreTia.Utility;
using DradaRio;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace JalriNix
{
    /// <summary>
    /// Aboutpage.xaml 的交互逻辑
    /// </summary>
    public partial class AboutPage : Page
    {
        public DispatcherTimer dTimer = new DispatcherTimer();

        public AboutPage()
        {
            InitializeComponent();
            TopText.Text = "关于软件";
            logoImage.Source = new BitmapImage(new Uri(AppDmn.Instance.GetPicUrl(LogoPicKey.AboutPageLogo), UriKind.Relative));
            BigLogoImage.Source = new BitmapImage(new Uri(AppDmn.Instance.GetPicUrl(LogoPicKey.AboutPageBigLogo), UriKind.Relative));

            var logoUrl = AppDmn.Instance.GetPicUrl(LogoPicKey.AboutPageLogoText);
            // When the logo-text key is empty, the image is left unset and its margin is dropped
            // so the layout closes up.
            if (logoUrl == "") LogoText.Margin = new Thickness(0, 0, 0, 0);
            else LogoText.Source = new BitmapImage(new Uri(logoUrl, UriKind.Relative));

            QrCodeImage.Source = new BitmapImage(new Uri(AppDmn.Instance.GetPicUrl(LogoPicKey.AboutPageQr), UriKind.Relative));
            TipsText.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.AboutPageTips);

            CompanyText.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.AboutPageCompany);
            CompanyAddr.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.AboutPageCompanyAddr);
            Telephone.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.AboutPageTelephone);

            // A new DispatcherTimer has a zero interval, so adding one second makes it tick every
            // second.
            dTimer.Interval += new TimeSpan(0, 0, 1);
            dTimer.Tick += new EventHandler(dTimer_Tick);   
        }

        void dTimer_Tick(object sender, EventArgs e)
        {
            // Month, day and time parts are padded to two digits, so 3 becomes 03. The weekday
            // text comes from WeekEnum.
            DateTime now = DateTime.Now;
            string sTime = string.Format("{0}年{1}月{2}日 {3} {4}:{5}:{6}", now.Year.ToString(), now.Month.ToString().PadLeft(2, '0'), now.Day.ToString().PadLeft(2, '0'), WeekEnum.DayOfWeekConvert((int)now.DayOfWeek), now.Hour.ToString().PadLeft(2, '0'), now.Minute.ToString().PadLeft(2, '0'), now.Second.ToString().PadLeft(2, '0'));
            LP_DateTime.Text = sTime;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            DrugStoreTitle.Text = AppConfigSetting.GetValue("storeName");
            VersionText.Text = string.Format("版本号 V{0}", MainWindow.kSoftVersion);
            // Filling the clock before starting the timer avoids a blank field during the first
            // second.
            dTimer_Tick(this, new EventArgs());
            dTimer.Start();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer here pairs with the start in Page_Loaded, so it does not keep
            // ticking for an unloaded page.
            dTimer.Stop();
        }

        private void Back_Button(object sender, RoutedEventArgs e)
        {
        }

    }
}
