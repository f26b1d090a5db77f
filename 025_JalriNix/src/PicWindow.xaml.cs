/*
 * Shows an image in a topmost popup owned by the main window, with optional pharmacist and checker
 * name labels. The popup closes as soon as it loses activation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalriNix
{
    /// <summary>
    /// Interaction logic for PicWindow.xaml
    /// </summary>
    public partial class PicWindow : Window
    {
        public PicWindow()
        {
            this.InitializeComponent();
            Topmost = true;
            Owner = Application.Current.MainWindow;

            // Clicking anywhere outside the popup deactivates it and so dismisses it, which means
            // no close button is needed.
            Deactivated += (s, e) => { 
                Close(); 
            }; 
        }
        public void SetPic(ImageSource bi)
        {
            PicImage.Source = bi;
        }

        public void SetPic(ImageSource bi,string pharName,string checkerName)
        {
            PicImage.Source = bi;
            phar.Text = pharName;
            checker.Text = checkerName;
        }

        public void SetWhy(string why)
        {
        }
    }
}
