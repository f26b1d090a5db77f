/*
 * Shows a modal consent popup that loads a rich-text document into a paged viewer and lets the
 * user agree only after reaching its end. The constructor sets the default document path and
 * subscribes to the viewer's events. Window_OnInited wraps the designed content in a dimmed
 * backdrop sized to the owner, and Window_Loaded loads the document and fills the page counters.
 * The agree button is unlocked by scrolling to the end or by landing on the last page, and the
 * buttons end the dialog through DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace LORVETRO.UI.View.Views
{
    public partial class PrevConsultPopupWnd : Window
    {

        /// <summary>
        /// 文档地址
        /// </summary>
        public string DocPath
        {
            get; set;
        }

        /// <summary>
        /// 构造
        /// </summary>
        public PrevConsultPopupWnd()
        {
            this.InitializeComponent();
            //初始化 平台风险告知及知情同意书 文档
            DocPath = @"Doc\互联网诊疗风险告知及知情同意书.rtf";
            // The handlers are attached before Window_Loaded loads the document, so page and
            // scroll changes the viewer raises while loading are already seen.
            ucDocViewer.CurPageChangeEvent += UcDocViewer_CurPageChangeEvent;
            ucDocViewer.VerticalScrollToEnd += ucDocViewer_VerticalScrollToEnd;
            ucDocViewer.MaxPageChangeEvent += UcDocViewer_MaxPageChangeEvent;
        }

        private void Window_OnInited(object sender, EventArgs e)
        {
            var content = this.Content as FrameworkElement;
            content.Width = this.Width;
            content.Height = this.Height;

            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            Border hideBorder = new Border();
            hideBorder.Width = Owner.ActualWidth;
            hideBorder.Height = Owner.ActualHeight;
            hideBorder.Background = Brushes.Black;
            hideBorder.Opacity = 0.3;
            hideBorder.MouseDown += (s, ex) => { DialogResult = false; };
            // The content is detached from the window's logical tree first, because a WPF element
            // can have only one logical parent and adding it to the grid would otherwise fail.
            RemoveLogicalChild(content);


            Grid grid = new Grid();
            grid.Children.Add(hideBorder);
            grid.Children.Add(content);
            Content = grid;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        private void Cancle_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ucDocViewer_VerticalScrollToEnd()
        {
            agreeBtn.IsEnabled = true;
        }

        private void UcDocViewer_CurPageChangeEvent(int obj)
        {
            // The update runs synchronously through the window's dispatcher, so the text block and
            // button are touched only on the UI thread.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                curPageTB.Text = obj.ToString();

                // Reaching the last page is the second way to unlock agreeing, besides scrolling
                // to the end; nothing here disables the button again.
                if(ucDocViewer.CurPageCount == ucDocViewer.MaxPageCount)
                {
                    agreeBtn.IsEnabled = true;
                }

            }));
        }

        private void UcDocViewer_MaxPageChangeEvent(int obj)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                maxPageTB.Text = ucDocViewer.MaxPageCount.ToString();
            }));
        }

        /// <summary>
        /// 显示文档
        /// </summary>
        public void ShowDocument()
        {
            // A null or empty path skips loading and leaves the viewer as it was.
            if (!String.IsNullOrEmpty(DocPath))//加载文档
            {
                ucDocViewer.ShowDoc(this.DocPath);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowDocument();
            maxPageTB.Text = ucDocViewer.MaxPageCount.ToString();
            curPageTB.Text = ucDocViewer.CurPageCount.ToString();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void agreeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void lastPageBtn_Click(object sender, RoutedEventArgs e)
        {
            ucDocViewer.MoveLastPage();
        }

        private void nextPageBtn_Click(object sender, RoutedEventArgs e)
        {
            ucDocViewer.MoveNextPage();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
