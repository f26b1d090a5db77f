/*
 * Shows a remote prescription web page inside the view and offers a button that navigates back to
 * a given view through INavigatorView.
 */
using SyreTia.DataDefine;
using SyreTia.Log;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace LORVETRO.UI.View.Views.Home
{
    /// <summary>
    /// RemotePrescriptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RemotePrescriptionWindow : UserControl, IComponentConnector
    {
        private string prescriptionUrl;
        private UserControl _backView;
        private INavigatorView _navigatorView;
        public RemotePrescriptionWindow(string url, UserControl backView, INavigatorView navigatorView)
        {
            InitializeComponent();
            _backView = backView;
            _navigatorView = navigatorView;
            // A null or empty url leaves prescriptionUrl null, and Window_Loaded then shows no
            // page.
            if (!string.IsNullOrEmpty(url))
            {
                this.prescriptionUrl = url;
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(prescriptionUrl))
            {
                return;
            }
            this.WebContain.Visibility = Visibility.Visible;
            // new Uri throws UriFormatException for a malformed or relative url string.
            this.WebContain.Navigate(new Uri(prescriptionUrl));
            this.WebContain.NavigationFailed += (s, ev) =>
            {
                // The failure is marked handled, and its message is shown in WebTips so it does
                // not propagate further.
                ev.Handled = true;
                this.WebTips.Text = ev.Exception.Message;
            };
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless both a back view and a navigator were passed in.
            if (_backView != null && _navigatorView != null)
            {
                _navigatorView.Navigator(_backView);
            }
        }
    }
}
