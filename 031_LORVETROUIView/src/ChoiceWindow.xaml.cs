/*
 * Shows one shared modal yes/no dialog and returns true only when the confirm button is pressed.
 * The buttons and the close image hide the window instead of closing it. Hiding ends the
 * ShowDialog call inside Display and keeps the single instance reusable.
 */
using SyreTia.Log;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// ChoiceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChoiceWindow : Window
    {
        private static object SyncRoot = new object();

        private static ChoiceWindow instance;

        /// <summary>
        /// Creates the shared instance lazily under a lock and checks twice, so only the first
        /// caller constructs it.
        /// </summary>
        public static ChoiceWindow Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new ChoiceWindow();
                        }
                    }
                }

                return instance;
            }
        }

        public bool messageResult;//提示框还回的结果 当确定时为true
        public ChoiceWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The close image acts as cancel: it hides the window and leaves the result false.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Hide();
        }
        /// <summary>
        /// 对话框的展示
        /// </summary>
        /// <param name="message"></param>
        public bool Display(string message, Window owner, string title = "系统提示")
        {
            // Reset on every call, so cancel, the close image or an early return all report false.
            messageResult = false;
            this.title.Text = title;
            this.content.Text = message ?? string.Empty;
            this.Owner = owner != null ? owner : System.Windows.Application.Current.MainWindow;
            
            // When the dialog is already showing, the new text is swapped in and the call returns
            // at once with the just-reset false, without waiting for an answer.
            if (this.IsVisible)
            {
                this.Activate();
            }
            else
            {
                try
                {
                    this.ShowDialog();
                }
                catch
                {
                    // If showing throws, the shared instance is dropped so that Instance builds a
                    // fresh window; that window is shown and its answer is returned.
                    instance = null;
                    ChoiceWindow fresh = ChoiceWindow.Instance;
                    fresh.title.Text = title;
                    fresh.content.Text = message ?? string.Empty;
                    fresh.Owner = this.Owner;
                    fresh.ShowDialog();
                    return fresh.messageResult;
                }
            }
            return messageResult;
        }

        /// <summary>
        /// 对话框确定时的处理 
        /// </summary>
        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            messageResult = true;
            this.Hide();
        }
        /// <summary>
        /// 对话框取消时的处理
        /// </summary>
        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

      
    }
}
