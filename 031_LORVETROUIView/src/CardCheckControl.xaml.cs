/*
 * Shows one of two images to mark whether a card option is selected, and raises a bubbling Checked
 * event when the unselected option is clicked. Selection is not stored: it is recomputed by
 * comparing Type with CardType whenever either one changes. Each image path is turned into an
 * image source when it is set. Every property callback passes through a wrapper that casts the
 * sender to this control first.
 */
using SyreTia.Utility;
using LORVETRO.UI.View.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;


namespace LORVETRO.UI.View
{
    /// <summary>
    /// CardCheckControl.xaml 的交互逻辑
    /// </summary>
    public partial class CardCheckControl : UserControl
    {
        /// <summary>
        /// Type and CardType are typed object, so either can be bound to an int, enum or string;
        /// their two defaults differ, so they never compare equal until at least one of them is
        /// set.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(object), typeof(CardCheckControl), new PropertyMetadata(-99, ProxyMethod(OnTypeChanged)));
        public static readonly DependencyProperty CardTypeProperty = DependencyProperty.Register("CardType", typeof(object), typeof(CardCheckControl), new PropertyMetadata(-98, ProxyMethod(OnCardTypeChanged)));
        public static readonly DependencyProperty CheckedImageSourceProperty = DependencyProperty.Register("CheckedImageSource", typeof(string), typeof(CardCheckControl), new PropertyMetadata(null, ProxyMethod(OnCheckedImageSourceChanged)));
        public static readonly DependencyProperty UnCheckedImageSourceProperty = DependencyProperty.Register("UnCheckedImageSource", typeof(string), typeof(CardCheckControl), new PropertyMetadata(null, ProxyMethod(OnUnCheckedImageSourceChanged)));

        public CardCheckControl()
        {
            InitializeComponent();
        }

        //辅助方法－获取自定义代码
        private static PropertyChangedCallback ProxyMethod(Action<CardCheckControl, DependencyPropertyChangedEventArgs> targetMethod)
        {
            // Adapts a strongly typed handler to the WPF callback signature; a sender that is not
            // a CardCheckControl is ignored, so handlers can use the control without a null check.
            return (d, e) =>
            {
                var control = d as CardCheckControl;
                if (control is null)
                {
                    return;
                }

                targetMethod.Invoke(control, e);
            };
        }

        public object Type
        {
            get { return GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        /// <summary>
        /// Uses object equality, so the boxed values must share a type: Type = 1 (int) with
        /// CardType = 1 (int) ticks the card, but Type = 1 against CardType = "1" leaves it
        /// unticked.
        /// </summary>
        public static void OnTypeChanged(CardCheckControl control, DependencyPropertyChangedEventArgs e)
        {
            if (Equals(control.Type, control.CardType))
            {
                control.OnChecked();
            }
            else
            {
                control.OnUnChecked();
            }
        }

        public object CardType
        {
            get { return GetValue(CardTypeProperty); }
            set { SetValue(CardTypeProperty, value); }
        }

        /// <summary>
        /// Compares string forms instead and treats null or empty on either side as unticked:
        /// CardType = "1" with Type = 1 ticks the card, and both null stays unticked.
        /// </summary>
        public static void OnCardTypeChanged(CardCheckControl control, DependencyPropertyChangedEventArgs e)
        {
            string type = control.Type?.ToString();
            string cardType = control.CardType?.ToString();
            if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(cardType) && type == cardType)
            {
                control.OnChecked();
            }
            else
            {
                control.OnUnChecked();
            }
        }

        public string CheckedImageSource
        {
            get { return (string)GetValue(CheckedImageSourceProperty); }
            set { SetValue(CheckedImageSourceProperty, value); }
        }

        /// <summary>
        /// The path is converted only when this property changes, so an image stays empty until its
        /// source is set.
        /// </summary>
        private static void OnCheckedImageSourceChanged(CardCheckControl control, DependencyPropertyChangedEventArgs e)
        {
            control.checkedImage.Source = ImageSourceHelper.ConvertStringToImage(control.CheckedImageSource);
        }

        public string UnCheckedImageSource
        {
            get { return (string)GetValue(UnCheckedImageSourceProperty); }
            set { SetValue(UnCheckedImageSourceProperty, value); }
        }

        private static void OnUnCheckedImageSourceChanged(CardCheckControl control, DependencyPropertyChangedEventArgs e)
        {
            control.uncheckedImage.Source = ImageSourceHelper.ConvertStringToImage(control.UnCheckedImageSource);
        }

        /// <summary>
        /// Bubbles, so a parent holding several cards can handle Checked once and read the event
        /// source to see which card was clicked.
        /// </summary>
        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CardCheckControl));

        /// <summary>To create a custom event, we declare the events of the RoutedEventHandler type in a user control class</summary>
        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        /// <summary>
        /// In the ticked state the button stays hidden, so a ticked card cannot raise Checked again
        /// until a Type or CardType change unticks it.
        /// </summary>
        private void OnChecked()
        {
            AllHidden();
            this.checkedImage.Visibility = Visibility.Visible;
        }

        private void OnUnChecked()
        {
            AllHidden();
            this.uncheckedImage.Visibility = Visibility.Visible;
            this.checkButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hiding all three first leaves exactly one image visible after either state change;
        /// Hidden keeps the layout space, so the grid does not resize between states.
        /// </summary>
        private void AllHidden()
        {
            this.uncheckedImage.Visibility = Visibility.Hidden;
            this.checkedImage.Visibility = Visibility.Hidden;
            this.checkButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only reports the click; the control does not tick itself, so a handler must change Type
        /// or CardType for the image to switch.
        /// </summary>
        private void CheckButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseCustomEvent(CheckedEvent);
        }

        /// <summary>To raise a Routed Event we call its RaiseEvent method</summary>
        private void RaiseCustomEvent(RoutedEvent customEvent)
        {
            // This control is passed as the source so that handlers up the tree can tell which
            // card raised the event.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(customEvent, this);
            RaiseEvent(newEventArgs);
        }
    }
}
