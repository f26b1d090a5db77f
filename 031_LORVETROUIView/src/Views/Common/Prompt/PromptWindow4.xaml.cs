/*
 * Provides prompt windows in several variants that differ in modality, mask and close behavior.
 * Some are cached singletons, some are fresh instances from factory methods, and all are driven
 * through SetPromptText. SetPromptText resets the window, attaches the callbacks it is given, and
 * then either blocks in ShowDialog for a modal window or resizes a non-modal one into view.
 * NewClose is the common exit path: it marks the window with isClose and then either ends the
 * dialog or shrinks the non-modal window to 1×1. Some singleton getters check isClose and replace
 * a window that has been closed. CloseAll shuts down every singleton, and the modal ones are
 * dropped so that later reads create new windows.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SyreTia.Log;

namespace LORVETRO.UI.View.Views.Common.Prompt
{
    /// <summary>
    /// PromptWindow4.xaml 的交互逻辑，可以隐藏
    /// </summary>
    public partial class PromptWindow4 : Window
    {
        /// <summary>
        /// 点击按钮时触发的回调
        /// </summary>
        public Action ButtonClickCallBack;

        /// <summary>
        /// 点击关闭按钮时触发的回调
        /// </summary>
        public Action CloseBtnClickCallBack;

        /// <summary>
        /// 线程锁
        /// </summary>
        private static object SyncRoot = new object();

        /// <summary>
        /// 单例实例
        /// </summary>
        private static PromptWindow4 instance;
        /// <summary>
        /// Non-modal singleton that, unlike Instance, is replaced after it has been closed.
        /// </summary>
        private static PromptWindow4 instance2;
        /// <summary>
        /// Singleton whose mask does not close the window on click and whose close button is
        /// hidden.
        /// </summary>
        private static PromptWindow4 instanceWithBackgroundNoClose;

        /// <summary>
        /// 模态单例实例
        /// </summary>
        private static PromptWindow4 modalinstance;
        /// <summary>
        /// Modal singletons: the first has a mask that closes on click, the second a mask that does
        /// not close on click, and the third has no mask.
        /// </summary>
        private static PromptWindow4 modalinstance2;
        private static PromptWindow4 modalinstance3;


        /// <summary>
        /// 标识窗口是否已经关闭
        /// </summary>
        private bool isClose = false;

        /// <summary>
        /// 标识当前窗口是否是模态窗口
        /// </summary>
        private bool isModal = false;

        /// <summary>
        /// 标识该窗口是否包含背景
        /// </summary>
        private bool isHaveBackGround = false;

        /// <summary>
        /// 控制窗口展示的宽高;
        /// </summary>
        private double showWidth;
        /// <summary>
        /// Size remembered from the owner when a mask is built. It stays 0 until then, and
        /// ShowUnModalWindow reads 0 as a request for its default size.
        /// </summary>
        private double showHeight;

        /// <summary>
        /// 单例属性，没有背景
        /// </summary>
        public static PromptWindow4 Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (null == instance)
                    {
                        Interlocked.CompareExchange(ref instance, new PromptWindow4(), null);
                    }
                }
                return instance;
            }
        }

        public static PromptWindow4 Instance2
        {
            get
            {
                lock (SyncRoot)
                {
                    // A window that has been NewClose'd or actually closed is closed again and
                    // replaced by a new instance on the next read.
                    if (null == instance2 || instance2.isClose)
                    {
                        instance2?.Close();
                        instance2 = null;
                        Interlocked.CompareExchange(ref instance2, new PromptWindow4(), null);
                    }
                }

                return instance2;
            }
        }

        /// <summary>
        /// 提示框的背景不能关闭
        /// </summary>
        public static PromptWindow4 InstanceWithBackgroundNoClose
        {
            get
            {
                lock (SyncRoot)
                {
                    if (null == instanceWithBackgroundNoClose)
                    {
                        instanceWithBackgroundNoClose?.Close();

                        Interlocked.CompareExchange(ref instanceWithBackgroundNoClose, new PromptWindow4(), null);
                        // SetBackgroundGridNoClose only queues its work with BeginInvoke, so the
                        // getter returns before the mask exists. The close button, in contrast, is
                        // hidden at once.
                        instanceWithBackgroundNoClose.SetBackgroundGridNoClose();
                        instanceWithBackgroundNoClose.HideCloseBtn();
                    }
                }
                return instanceWithBackgroundNoClose;
            }
        }

        /// <summary>
        /// 模态单例属性,包含背景
        /// </summary>
        public static PromptWindow4 Modalinstance
        {
            get
            {
                lock (SyncRoot)
                {
                    // A closed modal window cannot be shown again, so any closed instance is
                    // dropped and a new one is created.
                    if (null == modalinstance || modalinstance.isClose)
                    {
                        modalinstance = null;
                        Interlocked.CompareExchange(ref modalinstance, new PromptWindow4(), null);
                    }
                    // isHaveBackGround is set by SetBackgroundGrid, so a reused instance is not
                    // wrapped a second time.
                    if (!modalinstance.isHaveBackGround)
                    {
                        modalinstance.SetBackgroundGrid();
                    }
                    modalinstance.isModal = true;
                }
                return modalinstance;
            }
        }

        public static PromptWindow4 Modalinstance2
        {
            get
            {
                lock (SyncRoot)
                {
                    if (null == modalinstance2 || modalinstance2.isClose)
                    {
                        modalinstance2 = null;
                        Interlocked.CompareExchange(ref modalinstance2, new PromptWindow4(), null);
                    }

                    if (!modalinstance2.isHaveBackGround)
                    {
                        // The flag is raised before the mask is queued asynchronously. Without
                        // this, a second read made before the queued work runs would queue another
                        // wrap.
                        modalinstance2.isHaveBackGround = true;
                        modalinstance2.SetBackgroundGridNoClose();
                    }
                    modalinstance2.isModal = true;
                }

                return modalinstance2;
            }
        }
        public static PromptWindow4 Modalinstance3
        {
            get
            {
                lock (SyncRoot)
                {
                    if (null == modalinstance3 || modalinstance3.isClose)
                    {
                        modalinstance3 = null;
                        Interlocked.CompareExchange(ref modalinstance3, new PromptWindow4(), null);
                    }
                    // This variant gets no mask, so ShowDialog shows only the window's own
                    // content.
                    modalinstance3.isModal = true;
                }
                return modalinstance3;
            }
        }

        /// <summary>
        /// 退出键时的提示窗口
        /// </summary>
        /// <returns></returns>
        public static PromptWindow4 getExitProgramWindow()
        {
            // A fresh modal window with its close button hidden, which leaves the action button as
            // the only way out.
            PromptWindow4 prompWin = new PromptWindow4();
            prompWin.isModal = true;
            prompWin.HideCloseBtn();
            return prompWin;
        }

        /// <summary>
        /// 提示框的实例
        /// </summary>
        /// <returns></returns>
        public static PromptWindow4 getModalWindow()
        {
            // isModal keeps its default of false here, so SetPromptText shows this window as a
            // non-modal window.
            PromptWindow4 prompWin = new PromptWindow4();

            return prompWin;
        }

        /// <summary>
        /// 关闭所有单例窗口,给注销用户时使用
        /// </summary>
        public static void CloseAll()
        {
            // The non-modal singletons are only closed through NewClose and stay in their fields.
            // Instance is reused afterwards, while Instance2 is replaced on its next read because
            // isClose is now true.
            if (null != instance)
            {
                instance.NewClose(false);
            }

            if (null != instance2)
            {
                instance2.NewClose(false);
            }
            Console.WriteLine("CloseAll 关闭instanceWithBackgroundNoClose");
            instanceWithBackgroundNoClose?.NewClose(false);

            // The modal singletons are closed and set to null under the same lock that their
            // getters use, so the next read creates a new window.
            lock (SyncRoot)
            {
                if (null != modalinstance)
                {
                    modalinstance.NewClose(false);
                    modalinstance = null;
                }

                if (null != modalinstance2)
                {
                    modalinstance2.NewClose(false);
                    modalinstance2 = null;
                }

                if (null != modalinstance3)
                {
                    modalinstance3.NewClose(false);
                    modalinstance3 = null;
                }
            }

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PromptWindow4()
        {
            this.InitializeComponent();
            Owner = Owner ?? Application.Current.MainWindow;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Resets the button, texts and both callbacks. SetPromptText calls this before it
            // attaches the new callbacks.
            this.btn.Visibility = Visibility.Collapsed;
            this.btn_text.Text = "";
            this.prompt.Text = "";
            this.ButtonClickCallBack = null;
            this.CloseBtnClickCallBack = null;
        }

        /// <summary>
        /// 设置提示框提示内容
        /// </summary>
        /// <param name="promptText">提示内容</param>
        /// <param name="isBtnShow">true:显示按钮;false:取消显示按钮；不设置：使用默认值</param>
        public void SetPromptText(string promptText, bool isBtnShow = false, string btnText = null, Window theOwner = null, Action buttonClickAction = null, Action closeAction = null)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // A non-modal window is collapsed while it is reconfigured. A modal window is
                // either not yet shown or shown at most once, so it is left as it is.
                if (!isModal)
                {
                    this.Visibility = Visibility.Collapsed;
                }

                //设置提示窗口的窗口所有者
                if (null != theOwner)
                {
                    // The owner is replaced on every call because HideUnModalWindow sets it to
                    // null.
                    Owner = theOwner;
                }
                else
                {
                    Owner = Application.Current.MainWindow;
                }

                this.Init();

                // The handlers are attached after Init has cleared the old ones, so each call
                // leaves exactly the actions it was passed. Null actions leave the fields null.
                this.ButtonClickCallBack += buttonClickAction;

                this.CloseBtnClickCallBack += closeAction;

                this.prompt.Text = promptText;

                if (isBtnShow == true)
                {
                    btn_text.Text = btnText;
                    btn.Visibility = Visibility.Visible;
                }
                else
                {
                    btn.Visibility = Visibility.Collapsed;
                }

                // For a modal window this call blocks inside Dispatcher.Invoke until the dialog
                // ends, so the calling thread waits as well. The singleton getters replace the
                // window after it closes, because a closed window cannot be shown again.
                if (isModal)
                {
                    this.ShowDialog();
                }
                else
                {
                    ShowUnModalWindow();
                }

            }));
        }

        /// <summary>
        /// 关闭按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.prompt.Text = "";
            // The window is closed or shrunk before the close callback runs, and a modal dialog
            // returns false.
            NewClose(false);
            if (null != CloseBtnClickCallBack)
            {
                CloseBtnClickCallBack();
            }
        }

        /// <summary>
        /// 点击是按钮触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            this.prompt.Text = "";
            // A modal dialog returns true. The callback runs after the close has been triggered,
            // using the callback stored by SetPromptText.
            NewClose(true);
            if (null != ButtonClickCallBack)
            {
                ButtonClickCallBack();
            }
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public void Hide()
        {
            HideUnModalWindow();
        }

        public void NewClose(bool result)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                lock (SyncRoot)
                {
                    // The previous state is captured under the lock before isClose is set, so a
                    // second call can tell that the window was already closed.
                    bool wasClosed = this.isClose;
                    this.isClose = true;
                    if (isModal)
                    {
                        // DialogResult can be set only while the window is shown as a dialog. The
                        // guard skips windows that were already closed or never made visible.
                        if (!wasClosed && this.IsVisible)
                        {
                            this.DialogResult = result;
                        }
                    }
                    else
                    {
                        // A non-modal window is not closed but shrunk and detached from its owner,
                        // and it is marked closed anyway.
                        this.Hide();
                    }
                }
            }));
        }

        /// <summary>
        /// 重写窗口关闭的事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Records any real close, whether it comes from DialogResult, Close or the system, so
            // the getters that check isClose will replace the window.
            this.isClose = true;
        }

        /// <summary>
        /// 隐藏关闭按钮
        /// </summary>
        private void HideCloseBtn()
        {
            this.closeBtn.Visibility = Visibility.Hidden;
        }

        #region 背景相关
        /// <summary>
        /// 设置模态背景蒙版
        /// </summary>
        private void SetBackgroundGrid()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                FrameworkElement content = this.Content as FrameworkElement;
                content.Width = this.Width;
                content.Height = this.Height;
                Owner = Owner ?? Application.Current.MainWindow;
                if (Owner.WindowState == WindowState.Maximized)
                {
                    // When the owner is maximized, the window takes the size of the desktop work
                    // area; otherwise it copies the owner's rendered size. For example, an owner
                    // of 1024×768 gives a showWidth of 1024 and a showHeight of 768.
                    // ShowUnModalWindow reuses these values.
                    showWidth = SystemParameters.WorkArea.Width;
                    showHeight = SystemParameters.WorkArea.Height;
                }
                else
                {
                    showHeight = Owner.ActualHeight;
                    showWidth = Owner.ActualWidth;
                }

                this.Width = showWidth;
                this.Height = showHeight;

                // The 30% black mask is sized to the owner's rendered size and sits beneath the
                // original content, which keeps its earlier size inside the new grid.
                var background = new Border()
                {
                    Width = Owner.ActualWidth,
                    Height = Owner.ActualHeight,
                    Background = Brushes.Black,
                    Opacity = 0.3
                };
                // Clicking the mask goes through NewClose(false), so a modal dialog returns false
                // and a non-modal window shrinks. No close callback is run.
                background.MouseDown += delegate (object s, MouseButtonEventArgs e)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        NewClose(false);
                    }));
                };

                this.RemoveLogicalChild(content);
                Grid newPanel = new Grid();
                newPanel.Children.Add(background);
                newPanel.Children.Add(content);
                this.Content = newPanel;
                // Marks the instance as wrapped so that Modalinstance does not add a second mask.
                isHaveBackGround = true;
            }));

        }

        /// <summary>
        /// 设置点击不关闭的背景蒙版
        /// </summary>
        private void SetBackgroundGridNoClose()
        {
            // Unlike SetBackgroundGrid, this runs asynchronously and adds no click handler, so
            // clicks on the mask do nothing.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                FrameworkElement content = this.Content as FrameworkElement;
                content.Width = this.Width;
                content.Height = this.Height;
                Owner = Owner ?? Application.Current.MainWindow;
                if (Owner.WindowState == WindowState.Maximized)
                {
                    showWidth = SystemParameters.WorkArea.Width;
                    showHeight = SystemParameters.WorkArea.Height;
                }
                else
                {
                    showHeight = Owner.ActualHeight;
                    showWidth = Owner.ActualWidth;
                }

                this.Width = showWidth;
                this.Height = showHeight;

                var background = new Border()
                {
                    Width = Owner.ActualWidth,
                    Height = Owner.ActualHeight,
                    Background = Brushes.Black,
                    Opacity = 0.3
                };

                this.RemoveLogicalChild(content);
                Grid newPanel = new Grid();
                newPanel.Children.Add(background);
                newPanel.Children.Add(content);
                this.Content = newPanel;
                isHaveBackGround = true;
            }));
        }

        #endregion

        #region 显示和隐藏

        /// <summary>
        /// 显示非模态窗口
        /// </summary>
        private void ShowUnModalWindow()
        {
            // Resizing is briefly allowed while the new size is applied, and turned off again
            // afterwards.
            this.ResizeMode = ResizeMode.CanResize;

            // Windows without a mask fall back to 400×280; windows with a mask use the size
            // captured from their owner.
            if (showWidth == 0 || showHeight == 0)
            {
                this.Width = 400;
                this.Height = 280;
            }
            else
            {
                this.Width = showWidth;
                this.Height = showHeight;
            }
            this.ResizeMode = ResizeMode.NoResize;

            // An exception raised while making the window visible is written to the console
            // instead of being passed to SetPromptText's caller.
            try
            {
                this.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 隐藏非模态窗口
        /// </summary>
        private void HideUnModalWindow()
        {
            // The window is returned to Normal state before shrinking, because a maximized window
            // would ignore the 1×1 size.
            WindowState = WindowState.Normal;

            try
            {
                // Any exception from clearing the owner is written to the console, and shrinking
                // continues.
                this.Owner = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            this.ResizeMode = ResizeMode.CanResize;
            this.Width = 1;
            this.Height = 1;
        }
        #endregion
    }
}
