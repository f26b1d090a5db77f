/*
 * A modal dialog that shows an offline and an online doctor side by side, with the online doctor's
 * busy state. Consult closes it with DialogResult true and Cancel closes it with false.
 */
using DradaRio;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalriNix
{
    /// <summary>
    /// RecallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecallWindow : Window
    {
        /// <summary>
        /// Assigned only in the constructor from the online doctor argument.
        /// </summary>
        DoctorInfo _onlineDrugInfo;

        public RecallWindow(DoctorInfo onlineDocInfo, DoctorInfo offlineDocInfo)
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;
            _onlineDrugInfo = onlineDocInfo;

            // The avatar string may be a relative or absolute URI; a null avatar makes the Uri
            // constructor throw.
            docAvatar_off.Source = new BitmapImage(new Uri(offlineDocInfo.avatar, UriKind.RelativeOrAbsolute));
            docName_off.Text = offlineDocInfo.fullName;
            dpartment_off.Text = offlineDocInfo.supDpmtName;
            title_off.Text = offlineDocInfo.title;


            docAvatar_online.Source = new BitmapImage(new Uri(onlineDocInfo.avatar, UriKind.RelativeOrAbsolute));

            // Status 0 shows green "free" and 1 shows red "busy"; any other value leaves the XAML
            // defaults.
            if (onlineDocInfo.status == 0)
            {
                DocState_online.Fill = new SolidColorBrush(Color.FromRgb(32, 227, 50));
                DocStateTB_online.Text = "空闲";
            }
            else if (onlineDocInfo.status == 1)
            {
                DocState_online.Fill = new SolidColorBrush(Color.FromRgb(255, 95, 90));
                DocStateTB_online.Text = "忙碌";
            }

            docName_online.Text = onlineDocInfo.fullName;
            dpartment_online.Text = onlineDocInfo.supDpmtName;
            title_online.Text = onlineDocInfo.title;
        }

        private void ConsultButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
