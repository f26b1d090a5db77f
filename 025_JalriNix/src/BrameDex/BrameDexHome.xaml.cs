/*
 * Code-behind for a user control holding a hidden-navigation frame; it only loads its XAML and
 * does nothing on load.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalriNix.BrameDex
{
    /// <summary>
    /// BrameDexHome.xaml 的交互逻辑
    /// </summary>
    public partial class BrameDexHome : UserControl
    {
        public BrameDexHome()
        {
            InitializeComponent();
        }
         
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }

   
}
