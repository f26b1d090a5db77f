/*
 * Holds two reusable prompt windows, a plain one and a modal-style one with a dimmed mask, each
 * created once on first access and kept for the program's life. Instead of being closed, the
 * windows are shrunk to 1×1 by the Hide method declared here and later shown again by
 * SetPromptText. SetPromptText calls Init, which clears both callbacks, so callers must assign
 * ButtonClickCallBack and CloseBtnClickCallBack after calling it. The UI work runs through
 * Dispatcher.Invoke, so these methods can be called from threads other than the window's own.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.Common.Prompt
{
    /// <summary>
    /// PromptWindow2.xaml 的交互逻辑，可以隐藏
    /// </summary>
    public partial class PromptWindow2 : Window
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
        /// Guards the modal instance separately from the plain one, so creating the two windows
        /// needs two different locks.
        /// </summary>
        private static object SyncRoot2 = new object();

        /// <summary>
        /// 单例实例
        /// </summary>
        private static PromptWindow2 instance;

        /// <summary>
        /// 模态单例实例
        /// </summary>
        private static PromptWindow2 modalinstance;

        /// <summary>
        /// Ensures the mask is built only on the first modal SetPromptText call, because each build
        /// wraps the current content in another grid.
        /// </summary>
        private bool isFirst = true;

        /// <summary>
        /// 标识当前窗口是否是模态窗口
        /// </summary>
        private bool isModal = false;

        /// <summary>
        /// 单例属性
        /// </summary>
        public static PromptWindow2 Instance
        {
            get
            {
                // The window is created under the lock by whichever thread reads the property
                // first, and later reads return the same object.
                lock (SyncRoot)
                {
                    if (null == instance)
                    {
                        Interlocked.CompareExchange(ref instance, new PromptWindow2(), null);
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 模态单例属性
        /// </summary>
        public static PromptWindow2 Modalinstance
        {
            get
            {
                lock (SyncRoot2)
                {
                    if (null == modalinstance)
                    {
                        Interlocked.CompareExchange(ref modalinstance, new PromptWindow2(), null);
                    }
                }
                // Marks the window as modal on every read, which switches SetPromptText to
                // owner-sized layout and makes Hide reset the window state.
                modalinstance.isModal = true;
                return modalinstance;
            }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public PromptWindow2()
        {
            this.InitializeComponent();
            Owner = Owner ?? Application.Current.MainWindow;
        }

        /// <summary>
        /// 设置提示框提示内容
        /// </summary>
        /// <param name="promptText">提示内容</param>
        /// <param name="isBtnShow">true:显示按钮;false:取消显示按钮；不设置：使用默认值</param>
        public void SetPromptText(string promptText, bool? isBtnShow = null, string btnText = null, Window theOwner = null)
        {
            // Runs on the window's dispatcher thread. The window is collapsed first so that the
            // content and size updates are not seen mid-change.
            Dispatcher.Invoke(new Action(() =>
            {
                this.Visibility = Visibility.Collapsed;

                // For the modal instance the mask is added once, before the owner is reassigned,
                // so it is sized from the owner that the window had at that point.
                if (isModal && isFirst)
                {
                    isFirst = false;
                    this.SetBackgroundGrid();
                }
                //设置提示窗口的窗口所有者
                if (null != theOwner)
                {
                    Owner = theOwner;
                }
                else
                {
                    Owner = Application.Current.MainWindow;
                }

                // Empty or null text stops here and leaves the window collapsed, with the previous
                // button state and callbacks unchanged.
                if (string.IsNullOrEmpty(promptText))
                    return;

                // Init clears any callbacks set before this call. This is why callbacks have to be
                // attached after SetPromptText returns.
                this.Init();
                this.prompt.Text = promptText;
                if (isBtnShow == true)
                {
                    btn_text.Text = btnText;
                    btn.Visibility = Visibility.Visible;
                }
                else if (isBtnShow == false)
                {
                    btn.Visibility = Visibility.Hidden;
                }
                else
                {
                    btn.Visibility = Visibility.Collapsed;
                }

                this.Visibility = Visibility.Visible;

                // The plain instance always gets a fixed size of 400×280. The modal one covers the
                // owner, either by maximizing or by copying the owner's rendered size, and falls
                // back to its current size when there is no owner.
                if (!isModal)
                {
                    this.Width = 400;
                    this.Height = 280;
                }
                else
                {
                    if (null != Owner && Owner.WindowState == WindowState.Maximized)
                    {
                        this.WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        this.WindowState = WindowState.Normal;
                        if (null != Owner)
                        {
                            this.Height = Owner.ActualHeight;
                            this.Width = Owner.ActualWidth;
                        }
                    }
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
            // Runs the close callback and then shrinks the window; the callback is not cleared
            // here and stays in place until the next Init.
            this.prompt.Text = "";
            if (null != CloseBtnClickCallBack)
            {
                CloseBtnClickCallBack();
            }
            this.Hide();
        }

        /// <summary>
        /// 点击是按钮触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // The callback runs before the window shrinks, and both callbacks remain assigned
            // until Init runs again.
            this.prompt.Text = "";
            if (null != ButtonClickCallBack)
            {
                ButtonClickCallBack();
            }
            this.Hide();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading clears the button, texts and both callbacks through the same reset that
            // SetPromptText uses.
            this.Init();
        }

        public void Init()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                this.btn.Visibility = Visibility.Collapsed;
                this.btn_text.Text = "";
                this.prompt.Text = "";
                this.ButtonClickCallBack = null;
                this.CloseBtnClickCallBack = null;
            }));
        }

        #region 背景相关
        /// <summary>
        /// 设置模态背景蒙版
        /// </summary>
        private void SetBackgroundGrid()
        {
            // The content keeps its current size while the window itself is resized to match the
            // owner or maximized.
            this.Dispatcher.Invoke(new Action(() =>
            {
                FrameworkElement content = this.Content as FrameworkElement;
                content.Width = this.Width;
                content.Height = this.Height;
                Owner = Owner ?? Application.Current.MainWindow;
                if (Owner.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    this.Height = Owner.ActualHeight;
                    this.Width = Owner.ActualWidth;
                }

                var background = new Border()
                {
                    Width = Owner.ActualWidth,
                    Height = Owner.ActualHeight,
                    Background = Brushes.Black,
                    Opacity = 0.3,
                };
                // Clicking the mask shrinks the window without running CloseBtnClickCallBack.
                background.MouseDown += delegate (object s, MouseButtonEventArgs e)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Hide();
                    }));
                };

                // Detaches the original content and re-parents it on top of the mask inside a new
                // grid, so later size changes apply to the window rather than to the content.
                this.RemoveLogicalChild(content);
                Grid newPanel = new Grid();
                newPanel.Children.Add(background);
                newPanel.Children.Add(content);
                this.Content = newPanel;
            }));

        }

        #endregion

        public void Hide()
        {
            // The window stays shown but is reduced to 1×1 so that the same instance can be reused
            // later.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (isModal)
                {
                    // A maximized window ignores its Width and Height, so the modal instance is
                    // first returned to Normal state before it is shrunk.
                    WindowState = System.Windows.WindowState.Normal;
                }

                this.Width = 1;
                this.Height = 1;
            }));
        }
    }
}
