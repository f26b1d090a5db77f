// Stand-in (see Transition.cs): picks the Transition for a change of content (025 Window1
// overrides SelectTransition).
using System.Windows;

namespace PixelLab.Wpf.Transitions
{
    public class TransitionSelector : DependencyObject
    {
        public virtual Transition SelectTransition(object oldContent, object newContent)
        {
            return null;
        }
    }
}
