/*
 * A reusable prompt popup with three modes that share one dismiss path. Plain text hides the
 * window. IsOKPrompt mode sets isEnter and closes. AuthPrompt mode (strategy 1) closes and, from
 * the consult page, switches the main frame to the upload page. The static kAuthPrompt marks an
 * auth prompt that is showing. Losing focus only hides the window, so the same instance can be
 * shown again.
 */
using LORVETRO.Trade.APPMWebService;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LORVETRO.Trade.APPMWebService.Entries;
using JalriNix.Home;
using System.Timers;
using SyreTia;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.Compliance.Entries;
using Newtonsoft.Json;

namespace JalriNix
{
    /// <summary>
    /// PromptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PromptWindow : Window
    {
        /// <summary>
        /// Shared by all instances; AuthPrompt sets it and closing an auth prompt through the image
        /// or the text button clears it.
        /// </summary>
        public static bool kAuthPrompt = false;
        /// <summary>
        /// 1 means auth mode and is set only by AuthPrompt; any other value falls through to the
        /// isOk or hide branches.
        /// </summary>
        private int strategy = 0;
        private bool isOk = false;
        /// <summary>
        /// Set to true only when the user confirms in OK mode, so a caller can read it after the
        /// window has closed.
        /// </summary>
        public bool isEnter = false;
        public PromptWindow()
        {
            this.InitializeComponent();
        }
     
        private void PromptWindow_Deactivated(object sender, EventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }
              
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (strategy == 1)
            {
                kAuthPrompt = false;           
                this.Close();
            }
            else if (isOk)
                this.Close();         
            else
                this.Visibility = System.Windows.Visibility.Hidden;                     
        }

        public  void SetPromptText(string strText)
        {
            try
            {
                // The finally block resets Topmost even when the early return below is taken.
                Topmost = true;
                if (MainWindow.kLocalMYL != 0)
                {
                    return; //que保证用户不会干扰跑自动化流程
                }
                PromptText.Text = strText;
                Console.WriteLine("SetPromptText:" + strText);
                this.Visibility = System.Windows.Visibility.Visible;
            }
            finally
            {
                Topmost = false;
            }  
        }

        /// <summary>
        /// Unlike SetPromptText it skips the kLocalMYL check and leaves Topmost set to true.
        /// </summary>
        public void LoginSetPromptText(string strText)
        {
            try
            {
                Topmost = true;
                PromptText.Text = strText;
                Console.WriteLine("SetPromptText:" + strText);
                this.Visibility = System.Windows.Visibility.Visible;
            }
            finally
            {
              
            }
        }
        public void SetPromptTextOnMainThread(string text)
        {
            // Invoke blocks the calling thread until the UI thread has set and shown the text.
            this.Dispatcher.Invoke(new Action(() => {
                this.SetPromptText(text);
            }));
        }

        public void AuthPrompt()
        {
            kAuthPrompt = true;
            PromptText.Text = "您的处方已审核，请注意查看结果";
            TextBtn.Content = "查看";
            strategy = 1;
            this.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Only changes mode and text; it does not make the window visible.
        /// </summary>
        public void IsOKPrompt(string text)
        {
            isOk = true;
            PromptText.Text = text;
            TextBtn.Content = "确定";
        }
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (strategy == 1)
            {
                // In auth mode a click on the text acts only while the consult page is shown;
                // otherwise nothing happens.
                if (MainWindow.MainFrame.Content is JalriNix.Home.ConsultPage)
                {
                    MainWindow.MainFrame.Content = MainWindow.kUploadPage;
                    kAuthPrompt = false;
                    Close();
                }
            }
            else if (isOk)
            {
                this.isEnter = true;
                this.Close();
            }                       
            else
                this.Visibility = System.Windows.Visibility.Hidden;                  
        }
        
        /// <summary>
        /// Unlike the text handler, the button closes an auth prompt on any page and navigates only
        /// from the consult page.
        /// </summary>
        private void TextBtn_Click(object sender, RoutedEventArgs e)
        {       
            PromptText.Text = "";

            if (strategy == 1)
            {
                if (MainWindow.MainFrame.Content is JalriNix.Home.ConsultPage)
                {
                    MainWindow.MainFrame.Content = MainWindow.kUploadPage;            
                }

                kAuthPrompt = false;        
                this.Close();
            }
            else if (isOk)
            {
                this.isEnter = true;
                this.Close();
            }
            else
                this.Visibility = System.Windows.Visibility.Hidden;        
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            PromptText.Text = "";
            // Hides without touching strategy, isOk or kAuthPrompt, so the mode stays in place for
            // the next showing.
            this.Hide();
        }        
    }
}
