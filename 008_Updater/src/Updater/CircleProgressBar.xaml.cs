/*
 * Shows a download percentage as a ring; ShowPercent sets the ring's end angle and its label, and
 * Reset returns both to zero.
 */
using System.Windows.Controls;

namespace Updater
{
    /// <summary>
    /// CircleProgressBar.xaml 的交互逻辑
    /// </summary>
    public partial class CircleProgressBar : UserControl
    {
        public CircleProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            ProgressRing.EndAngle = 0;
            ProgressText.Content = "0.0%";
        }

        /// <summary>
        /// 显示百分比
        /// </summary>
        /// <param name="percent">下载百分比</param>
        public void ShowPercent(double percent)
        {
            // Maps 0–100 onto 0–360 degrees, e.g. 45 gives an end angle of 162 and the label
            // "45.0%".
            ProgressRing.EndAngle = percent / 100 * 360;
            string content = string.Format("{0:0.0}%", percent);
            ProgressText.Content = content;
        }
    }
}
