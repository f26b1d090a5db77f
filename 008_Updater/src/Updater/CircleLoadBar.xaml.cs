/*
 * Code-behind for a user control whose content is defined entirely in its XAML.
 */
using System.Windows.Controls;

namespace Updater
{
    /// <summary>
    /// CircleLoadBar.xaml 的交互逻辑
    /// </summary>
    public partial class CircleLoadBar : UserControl
    {
        public CircleLoadBar()
        {
            InitializeComponent();
        }
    }
}
