// Stand-in for TransitionElement of PixelLab.Wpf.Transitions, which no package registry serves:
// an element that shows its Content, with the TransitionSelector that would pick the animation for
// a change of content. This stand-in switches the content at once, without animation.
using System.Windows;
using System.Windows.Controls;

namespace PixelLab.Wpf.Transitions
{
    public class TransitionElement : ContentControl
    {
        public static readonly DependencyProperty TransitionSelectorProperty =
            DependencyProperty.Register("TransitionSelector", typeof(TransitionSelector), typeof(TransitionElement));

        public TransitionSelector TransitionSelector
        {
            get { return (TransitionSelector)GetValue(TransitionSelectorProperty); }
            set { SetValue(TransitionSelectorProperty, value); }
        }
    }
}
