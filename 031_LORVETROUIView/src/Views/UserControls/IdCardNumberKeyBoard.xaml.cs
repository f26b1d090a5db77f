/*
 * ID-card number keypad. Each key click raises a bubbling ItemClick routed event whose args carry
 * the key taken from the clicked element's Tag. The TextSize dependency property is copied into
 * the view model set as DataContext, so bindings can follow its FontSize.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace LORVETRO.UI.View.Views.UserControls
{
    /// <summary>
    /// IdCardNumberKeyBoard.xaml 的交互逻辑
    /// </summary>
    public partial class IdCardNumberKeyBoard : UserControl
    {
        /// <summary>
        /// Created in the constructor and used as DataContext. TextSize changes are written into
        /// it.
        /// </summary>
        private IdCardNumberKeyBoardDataContext data;

        /// <summary>
        /// Defaults to 0. The callback fires only on change, so FontSize stays 0 until TextSize is
        /// set.
        /// </summary>
        public static readonly DependencyProperty TextSizeProperty = DependencyProperty.Register(nameof(TextSize), typeof(double), typeof(IdCardNumberKeyBoard), new PropertyMetadata(default(double), ProxyMethod(OnTextSizeChanged)));

        public static PropertyChangedCallback ProxyMethod(Action<IdCardNumberKeyBoard, DependencyPropertyChangedEventArgs> targetMethod)
        {
            return new PropertyChangedCallback((d, e) => {
                var control = d as IdCardNumberKeyBoard;
                if (control == null)
                {
                    return;
                }
                targetMethod(control, e);
            });
        }

        public double TextSize
        {
            get { return (double)GetValue(TextSizeProperty); }
            set { SetValue(TextSizeProperty, value); }
        }

        private static void OnTextSizeChanged(IdCardNumberKeyBoard control, DependencyPropertyChangedEventArgs e)
        {
            // Skips the copy if the view model does not exist yet.
            if (control?.data != null)
            {
                control.data.FontSize = control.TextSize;
            }
        }


        /// <summary>
        /// 数字按键点击事件
        /// </summary>
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent("ItemClick", RoutingStrategy.Bubble, typeof(EventHandler<ItemClickEventArgs>), typeof(IdCardNumberKeyBoard));

        /// <summary>
        /// Handlers receive an ItemClickEventArgs and must cast e to read its key.
        /// </summary>
        public event RoutedEventHandler ItemClick
        {
            add { AddHandler(ItemClickEvent, value); }
            remove { RemoveHandler(ItemClickEvent, value); }
        }

        public IdCardNumberKeyBoard()
        {
            InitializeComponent();

            data = new IdCardNumberKeyBoardDataContext();

            DataContext = data;
        }

        /// <summary>
        /// 数字按键点击
        /// </summary>
        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            // The source is this keyboard, so handlers up the tree see the keyboard rather than
            // the inner button.
            ItemClickEventArgs args = new ItemClickEventArgs(ItemClickEvent, this);

            // e.Source is the clicked element. Its Tag string becomes the key, or null when there
            // is no Tag.
            args.key = getItemKey(e.Source as FrameworkElement);

            RaiseEvent(args);
        }
        private string getItemKey(FrameworkElement ele)
        {
            if (ele == null || ele.Tag == null)
            {
                return null;
            }

            return ele.Tag?.ToString();
        }
    }
}
