/*
 * Depth-first search of the visual tree for the first descendant of type T. Each child is tested
 * and, if it is not a T, its own subtree is searched before the next sibling, so a match deep
 * under the first child wins over a later direct child. The DependencyObject overload forwards
 * only objects that are Visuals and returns null for anything else.
 */
using System.Windows;
using System.Windows.Media;

namespace dalnetix.UI.Extension
{
    public static class VisualExtensions
    {
        public static T GetVisualChild<T>(this Visual parent) where T : Visual
        {
            if (parent == default(Visual))
            {
                return default(T);
            }
            T child;
            child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = VisualTreeHelper.GetChild(parent, i) as Visual;
                if (v == null)
                {
                    break;
                }
                child = v as T;
                if (child == null)
                {
                    child = v.GetVisualChild<T>();
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        public static T GetVisualChild<T>(this DependencyObject parent) where T : Visual
        {
            if (parent == null || !(parent is Visual))
            {
                return default(T);
            }
            return VisualExtensions.GetVisualChild<T>(parent as Visual);
        }
    }

}
