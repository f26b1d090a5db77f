// Stand-in for Transition of PixelLab.Wpf.Transitions, which no package registry serves: the
// animation played between old and new content. This stand-in animates nothing; a Transition
// only stands in a (forward, back) pair that a TransitionSelector picks from.
using System.Windows;

namespace PixelLab.Wpf.Transitions
{
    public class Transition : DependencyObject
    {
    }
}
