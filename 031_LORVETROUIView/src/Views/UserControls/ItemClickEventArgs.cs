/*
 * Routed event args for a keypad click. They carry the key string, which is null when the clicked
 * element had no Tag.
 */
using System.Windows;


namespace LORVETRO.UI.View.Views.UserControls
{
    public class ItemClickEventArgs : RoutedEventArgs
    {
        public string key { get; set; }


        public ItemClickEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
