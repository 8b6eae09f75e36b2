/*
 * Null-tolerant helpers for FrameworkElement: reading and writing the Canvas.Left and Canvas.Top
 * attached values, setting width and height, and walking up the logical Parent chain. The getters
 * return NaN for a null element instead of throwing, and the setters do nothing on null. GetParent
 * returns one ancestor a given number of levels up. GetParents collects the element and its
 * ancestors into an array.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace dalnetix.UI.Extension
{
    public static class FrameworkElementExtensions
    {
        public static double Left(this FrameworkElement element)
        {
            if (element == null)
            {
                return double.NaN;
            }
            // Canvas.LeftProperty holds a double, so the cast holds; an element never placed on a
            // canvas reads the property's default, NaN.
            return (double)element.GetValue(Canvas.LeftProperty);
        }

        public static void Left(this FrameworkElement element, double left)
        {
            if (element!=null)
            {
                try
                {
                    element.SetValue(Canvas.LeftProperty, left);
                }
                catch (ArithmeticException)
                {
                    element.SetValue(Canvas.LeftProperty, left);
                }
            }
        }

        public static double Top(this FrameworkElement element)
        {
            if (element == null)
            {
                return double.NaN;
            }
            return (double)element.GetValue(Canvas.TopProperty);
        }

        public static void Top(this FrameworkElement element, double top)
        {
            if (element != null)
            {
                try
                {
                    element.SetValue(Canvas.TopProperty, top);
                }
                catch (ArithmeticException)
                {
                    element.SetValue(Canvas.TopProperty, top);
                }
            }
        }

        public static void Width(this FrameworkElement element, double width)
        {
            if (element!=null)
            {
                try
                {
                    element.Width = width;
                }
                catch (ArithmeticException)
                {
                    element.Width = width;
                }
            }
        }

        public static void Height(this FrameworkElement element, double height)
        {
            if (element != null)
            {
                try
                {
                    element.Height = height;
                }
                catch (ArithmeticException)
                {
                    element.Height = height;
                }
            }
        }

        /// <summary>
        /// Level 0 returns the element itself cast to T. Each higher level moves one step up
        /// Parent, passing through parents that are not T as long as they are FrameworkElements.
        /// For level 2 the result is the grandparent as T, or null if the grandparent is not a T or
        /// the chain ends earlier.
        /// </summary>
        public static T GetParent<T>(this FrameworkElement element, int level) where T : FrameworkElement
        {
            if (element == default(FrameworkElement))
            {
                return default(T);
            }
            T parent = element as T;
            if (level > 0)
            {
                parent = element.Parent as T;
                if (parent != null)
                {
                    parent = FrameworkElementExtensions.GetParent<T>(parent, --level);
                }
                else
                {
                    FrameworkElement other = element.Parent as FrameworkElement;
                    if (other != null)
                    {
                        parent = FrameworkElementExtensions.GetParent<T>(other, --level);
                    }
                }
            }
            return parent;
        }

        public static T[] GetParents<T>(this FrameworkElement element, int level) where T : FrameworkElement
        {
            if (element == default(FrameworkElement))
            {
                return null;
            }
            // The array has level + 1 slots, so level must be zero or more. Slot 0 holds the
            // element itself (null if it is not a T) and slot n its n-th ancestor.
            T[] parents = new T[level + 1];
            T parent = element as T;
            parents[0] = parent;
            int i = 0;
            // The walk stops at the first ancestor that is missing or not a T, leaving the
            // remaining slots null; for level 3 with a non-T grandparent the result is [element,
            // parent, null, null].
            while (i < level)
            {
                parent = (i == 0 ? element : parents[i]).Parent as T; // element need not be a T itself
                if (parent == null)
                {
                    break;
                }
                parents[++i] = parent;
            }
            return parents;
        }

        /// <summary>
        /// Every FrameworkElement ancestor qualifies here, so the walk stops only where the logical
        /// Parent chain ends or leaves FrameworkElement.
        /// </summary>
        public static FrameworkElement[] GetParents(this FrameworkElement element, int level)
        {
            return GetParents<FrameworkElement>(element, level);
        }
    }
}
