/*
 * Shows a six-slot code entry dialog over a dimmed copy of its owner window and reports the
 * entered keys to its listeners. A keyboard control's item clicks reach
 * IdCardNumberKeyBoard_ItemClick, which writes or clears one slot at a time in
 * IdVerificationDataContext; each slot is an InputItem the view binds to. Once the cursor index
 * reaches Size, the window raises OnComplete with the non-empty slot texts in an
 * InputCompleteArgs. The close button raises OnCancle before closing. Show rebuilds the window
 * content into a mask grid before base.Show.
 */
using LORVETRO.UI.View.Views.UserControls;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views.AllMedicalInsurance.HuNanMedicalInsurance
{
    /// <summary>
    /// IdVerificationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IdVerificationWindow : Window
    {
        /// <summary>
        /// Bubbling routed event raised from the item-click handler whenever the cursor has reached
        /// the last slot.
        /// </summary>
        public static readonly RoutedEvent OnCompleteEvent =
          EventManager.RegisterRoutedEvent("OnComplete", RoutingStrategy.Bubble, typeof(EventHandler<InputCompleteArgs>), typeof(IdVerificationWindow));

        public event RoutedEventHandler OnComplete
        {
            add { AddHandler(OnCompleteEvent, value); }
            remove { RemoveHandler(OnCompleteEvent, value); }
        }

        /// <summary>
        /// Raised by the close button just before the window closes.
        /// </summary>
        public static readonly RoutedEvent OnCancleEvent =
          EventManager.RegisterRoutedEvent("OnCancle", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(IdVerificationWindow));

        public event RoutedEventHandler OnCancle
        {
            add { AddHandler(OnCancleEvent, value); }
            remove { RemoveHandler(OnCancleEvent, value); }
        }


        /// <summary>
        /// Created and initialised in the constructor; AppendText and RemoveText index InputTexts,
        /// so Init must have run before any key arrives.
        /// </summary>
        IdVerificationDataContext data;

        public IdVerificationWindow()
        {
            this.InitializeComponent();
            data = new IdVerificationDataContext();
            // Init fills InputTexts with Size empty items and resets the cursor to 0.
            data.Init();
            this.DataContext = data;
        }

        /// <summary>
        /// 弹出弹出层
        /// </summary>
        /// <returns></returns>
        public new void Show()
        {
            // Because Show is declared with new, the mask is only built when the call goes through
            // an IdVerificationWindow reference; a call through a Window reference skips it.
            this.SetBackgroundGrid();
            base.Show();
        }

        private void SetBackgroundGrid()
        {
            // 设置遮罩
            FrameworkElement panel = this.Content as FrameworkElement;
            // The panel is pinned to the window's XAML size before the window grows, so the
            // content keeps that size inside the larger window.
            panel.Width = this.Width;
            panel.Height = this.Height;
            // The panel must leave the window's logical tree before it can become a child of the
            // new grid.
            this.RemoveLogicalChild(panel);
            this.Owner = this.Owner ?? Application.Current.MainWindow;
            double targetWidth = 0;
            double targetHeight = 0;
            // A maximized owner is matched with the screen work area; otherwise the window takes
            // the owner's actual size.
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                targetWidth = SystemParameters.WorkArea.Width;
                targetHeight = SystemParameters.WorkArea.Height;
            }
            else
            {
                targetHeight = this.Owner.ActualHeight;
                targetWidth = this.Owner.ActualWidth;
            }
            this.Width = targetWidth;
            this.Height = targetHeight;
            Border border = new Border();
            border.Width = this.Owner.ActualWidth;
            border.Height = this.Owner.ActualHeight;
            border.Background = Brushes.Black;
            border.Opacity = 0.3;
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(panel);
            this.Content = grid;
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(OnCancleEvent, this));
            this.Close();
        }

        /// <summary>
        /// A null or empty key is ignored; the "删除" (delete) key clears one slot and any other key
        /// text fills the next one.
        /// </summary>
        public void IdCardNumberKeyBoard_ItemClick(object sender, ItemClickEventArgs e)
        {
            ItemClickEventArgs arg = e as ItemClickEventArgs;
            if (string.IsNullOrEmpty(arg?.key))
            {
                return;
            }
            if (arg.key == "删除")
            {
                data.RemoveText();
            }
            else
            {
                data.AppendText(arg.key);
            }

            // With Size 6, the sixth key moves CurrentIndex from 5 to 6 and the event fires.
            // Further non-delete keys are dropped by AppendText but still re-raise the event,
            // since the index stays at 6.
            if (data.CurrentIndex >= data.Size)
            {
                // Empty slots are dropped, so the list can be shorter than Size.
                var strInputs = data.InputTexts.Select(item => item.Text).Where(str=>!string.IsNullOrEmpty(str)).ToList();
                this.RaiseEvent(new InputCompleteArgs(OnCompleteEvent, this, strInputs));
            }
        }
    }

    public class IdVerificationDataContext : ObservableObject
    {
        /// <summary>
        /// Init reads Size to build the slots; changing it later does not resize InputTexts until
        /// Init runs again.
        /// </summary>
        private int _size = 6;
        public int Size
        {
            get
            {
                return this._size;
            }
            set
            {
                this._size = value;
                this.RaisePropertyChanged(() => this.Size);
            }
        }
        /// <summary>
        /// 当前显示的索引
        /// </summary>
        private int currentIndex = 0;
        public int CurrentIndex
        {
            get
            {
                return this.currentIndex;
            }
            set
            {
                this.currentIndex = value;
                this.RaisePropertyChanged(() => this.CurrentIndex);
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<InputItem> inputTexts
          = new System.Collections.ObjectModel.ObservableCollection<InputItem>();
        public System.Collections.ObjectModel.ObservableCollection<InputItem> InputTexts
        {
            get
            {
                return this.inputTexts;
            }
            set
            {
                this.inputTexts = value;
                this.RaisePropertyChanged(() => this.InputTexts);
            }
        }

        public void Init()
        {
            this.CurrentIndex = 0;
            this.InputTexts.Clear();
            for (int i = 0; i < this.Size; i++)
            {
                this.inputTexts.Add(new InputItem());
            }
        }

        public void AppendText(string text)
        {
            // When every slot is filled, the text is discarded and the cursor does not move.
            if (CurrentIndex > Size - 1)
            {
                return;
            }
            else
            {
                this.InputTexts[currentIndex].Text = text;
                CurrentIndex++;
            }
        }

        /// <summary>
        /// Steps the cursor back, then clears the slot it now points at. From index 3 this clears
        /// slot 2 and leaves index 2; at index 0 it clears slot 0 and stays there.
        /// </summary>
        public void RemoveText()
        {
            if (CurrentIndex > 0)
            {
                CurrentIndex--;
            }
            this.InputTexts[currentIndex].Text = null;
        }
    }

    public class InputItem : ObservableObject
    {
        /// <summary>
        /// 文本
        /// </summary>
        private string text;
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                this.text = value;
                this.RaisePropertyChanged(() => this.Text);
            }
        }
    }

    /// <summary>
    /// Carries the entered texts to OnComplete handlers in the InputTexts list.
    /// </summary>
    public class InputCompleteArgs : RoutedEventArgs
    {
        public InputCompleteArgs(RoutedEvent routedEvent, object source, List<string> texts) : base(routedEvent, source)
        {
            InputTexts = (texts as List<string>);
        }
        public List<string> InputTexts { get; set; }
    }
}
