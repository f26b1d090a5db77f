/*
 * Hosts the drug-selection window over the main window and closes it when its own buttons are
 * clicked or when certain messenger notifications arrive. The constructor registers four messenger
 * handlers, and Window_Closed removes them again. ShowDialog and Show both wrap the XAML content
 * in a grid behind a translucent black mask sized to the owner. Only ShowDialog marks the window
 * modal, and that flag decides whether HideOrClose sets DialogResult or calls Close.
 * ApprovalNumberConverter spaces out approval-number text for display.
 */
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using SyreTia.Utility;
using LORVETRO.UI.View.Views.Common.Prompt;

namespace LORVETRO.UI.View.Views.Home
{
    /// <summary>
    /// 选药窗体
    /// </summary>
    public partial class ChooseDrugWindow : Window
    {
        /// <summary>
        /// Set only by ShowDialog. HideOrClose reads it to choose between setting DialogResult,
        /// which ends a modal ShowDialog call, and calling Close, because DialogResult can only be
        /// set on a window shown as a dialog.
        /// </summary>
        private bool isModal = false;
        /// <summary>
        /// Guards Show so the mask wrapping runs once. After the first call Content is already the
        /// layered grid, so wrapping again would nest a second mask inside it.
        /// </summary>
        private bool IsFirst = true;
        /// <summary>
        /// Window_Loaded reads this once, so it must be set before the window is shown.
        /// </summary>
        public bool isCanSkip = false;

        public ChooseDrugWindow()
        {
            this.InitializeComponent();
            // The main window is the default owner so ShowDialog and Show can size the mask from
            // it. Both methods also fall back to it if Owner has become null.
            this.Owner = Application.Current.MainWindow;
            Messenger.Default.Register<string>(this, "ChooseDrugVM_ClearResource", delegate (string s)
            {
                // BeginInvoke queues the close without blocking the sender. The IsLoaded/IsVisible
                // check skips a window that is already hidden or unloaded by the time the queued
                // call runs.
                this.Dispatcher.BeginInvoke(new Action(delegate
                {

                    if (this.IsLoaded && this.IsVisible)
                    {
                        this.Close();
                    }
                }));
            });
            //输入错误的弹框
            Messenger.Default.Register<string>(this, "ChooseDrugPrompt", delegate (string s)
            {
                PromptWindow4.Instance2.SetPromptText(s, true, "确定", this, null, null);
            });
            Messenger.Default.Register<string>(this, "CloseChooseDrugWindow", delegate (string s)
            {
                // Invoke runs synchronously on the UI thread, so the sender waits until the window
                // has been closed with a false result.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    HideOrClose(false);
                }));
            });
            //提交的药品发出后以成功关闭
            Messenger.Default.Register<List<PcDrug>>(this, "SelectedDrugSubmit", delegate (List<PcDrug> drugs)
            {
                // A submitted selection ends the window with true; the drug list itself is not
                // read here.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    HideOrClose(true);
                }));
            });
        }

        /// <summary>
        /// 显示模态对话框（在独立窗口中）
        /// </summary>
        /// <returns>对话结果</returns>
        public new bool? ShowDialog()
        {
            // Content must be a FrameworkElement. It is pinned to the window's designed size
            // before the window is stretched over the owner, so the dialog keeps its own size
            // inside the larger window.
            var modalContainer = this.Content as FrameworkElement;
            modalContainer.Width = Width;
            modalContainer.Height = Height;
            this.Owner = this.Owner ?? Application.Current.MainWindow;
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }
            // The mask is 30% black over the owner's area. Clicking it closes the window without
            // setting DialogResult, so ShowDialog returns false.
            var mask = new Border
            {
                Width = this.Owner.ActualWidth,
                Height = this.Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = .3
            };

            mask.MouseDown += delegate
            {
                this.Close();
            };

            // The content is detached from the window's logical tree before it joins the new grid,
            // because an element can have only one logical parent.
            RemoveLogicalChild(modalContainer);
            var layerGrid = new Grid();
            layerGrid.Children.Add(mask);

            layerGrid.Children.Add(modalContainer);

            this.Content = layerGrid;
            this.isModal = true;
            // isModal is set before base.ShowDialog blocks, so handlers that fire during the
            // dialog already take the DialogResult path.
            return base.ShowDialog();
        }

        public new void Show()
        {
            // Uses the same layering as ShowDialog, but isModal stays false, so HideOrClose closes
            // this window instead of setting DialogResult.
            if (IsFirst)
            {
                IsFirst = false;
                var modalContainer = this.Content as FrameworkElement;
                modalContainer.Width = Width;
                modalContainer.Height = Height;
                this.Owner = this.Owner ?? Application.Current.MainWindow;
                if (this.Owner.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    Height = Owner.ActualHeight;
                    Width = Owner.ActualWidth;
                }
                var mask = new Border
                {
                    Width = this.Owner.ActualWidth,
                    Height = this.Owner.ActualHeight,
                    Background = Brushes.Black,
                    Opacity = .3
                };

                mask.MouseDown += delegate
                {
                    this.Close();
                };

                RemoveLogicalChild(modalContainer);
                var layerGrid = new Grid();
                layerGrid.Children.Add(mask);

                layerGrid.Children.Add(modalContainer);

                this.Content = layerGrid;
            }
            base.Show();
        }

        /// <summary>
        /// 名称检索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var temp = (e.OriginalSource as TextBox).Text;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            HideOrClose(false);
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            HideOrClose(false);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            HideOrClose(true);
        }

        /// <summary>
        /// 选择药品checkbox添加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Each row's Tag must hold its ToggleButton, and clicking anywhere on the row
                // flips it. An indeterminate (null) IsChecked becomes true. A missing or wrong Tag
                // throws, and the exception is only logged.
                var toggleButton = ((FrameworkElement)sender).Tag as ToggleButton;
                if (toggleButton.IsChecked == true)
                {
                    toggleButton.IsChecked = false;
                }
                else
                {
                    toggleButton.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ChooseDrugWindow.xaml.cs Grid_MouseLeftButtonDown", ex, PelveNoTypeEnum.ERROR);
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox vit = sender as TextBox;
                // Caps the input at 20 characters; for example, 25 pasted characters keep the
                // first 20. Assigning Text raises TextChanged again, which then finds 20
                // characters and stops.
                if (vit?.Text != null && vit.Text.Length > 20)
                {
                    vit.Text = vit.Text.Substring(0, 20);
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ChooseDrugWindow.xaml.cs TextBox_TextChanged", ex, PelveNoTypeEnum.ERROR);
            }
        }

        /// <summary>
        /// 解决ScrollViewer滚动上拉，小范围抖动问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SCManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling the boundary-feedback event stops WPF from shifting the window when a touch
            // pan reaches the end of the ScrollViewer.
            e.Handled = true;
        }

        /// <summary>
        /// 隐藏该窗体或关闭弹框
        /// </summary>
        /// <param name="result">弹框关闭结果</param>
        private void HideOrClose(bool result)
        {
            try
            {
                // In modal mode, setting DialogResult ends ShowDialog with this value and closes
                // the window. Any exception raised here is swallowed.
                if (this.isModal)
                {
                    if (this.IsVisible && this.IsLoaded)
                    {
                        this.DialogResult = result;
                    }
                }
                else
                {
                    // A non-modal window has no DialogResult, so the result is dropped and the
                    // window is simply closed.
                    this.Close();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// 确定跳过
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            HideOrClose(true);
        }

        /// <summary>
        /// 解除错误的弹框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // These tokens and message types mirror the constructor's registrations. They must
            // stay in step, or a closed instance keeps receiving that message.
            Messenger.Default.Unregister<string>(this, "ChooseDrugPrompt");
            Messenger.Default.Unregister<string>(this, "ChooseDrugVM_ClearResource");
            Messenger.Default.Unregister<string>(this, "CloseChooseDrugWindow");
            Messenger.Default.Unregister<List<PcDrug>>(this, "SelectedDrugSubmit");

        }

        /// <summary>
        /// 加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            skipButton.Visibility = isCanSkip ? Visibility.Visible : Visibility.Collapsed;
        }
    }



    /// <summary>
    /// 批准文号转换器
    /// </summary>
    public class ApprovalNumberConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Inserts two spaces after every occurrence of the prefix, so "国药准字ABC" becomes "国药准字
        /// ABC". Text without the prefix comes back unchanged. Null, empty input or any exception
        /// yields an empty string.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                String s = null;
                if (value != null)
                {
                    s = value.ToString();
                }
                if (!string.IsNullOrEmpty(s))
                {
                    return s.Replace("国药准字", "国药准字  ");
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This converter is one-way only: a binding that writes back through it throws.
            throw new NotSupportedException();
        }
    }
}
