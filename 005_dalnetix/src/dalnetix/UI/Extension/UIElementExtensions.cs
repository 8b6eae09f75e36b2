/*
 * Shorthand for showing, hiding and fading UI elements, in which the enabled state follows
 * visibility. Fades are passed on to CAnimation with a caller-supplied storyboard.
 */
using System.Windows;
using System.Windows.Media.Animation;
using dalnetix.UI.Util;

namespace dalnetix.UI.Extension
{
    public static class UIElementExtensions
    {
        /// <summary>
        /// IsEnabled is true only for Visible. Hidden and Collapsed both disable the element. A
        /// null element is ignored, so the wrappers below accept null.
        /// </summary>
        public static void Visualize(this UIElement element, Visibility visibility)
        {
            if (element != null)
            {
                element.IsEnabled = visibility == Visibility.Visible;
                element.Visibility = visibility;
            }
        }

        public static void Enable(this UIElement element)
        {
            element.Visualize(Visibility.Visible);
        }

        /// <summary>
        /// Hidden keeps the element's layout space, unlike Collapse, which frees it.
        /// </summary>
        public static void Disable(this UIElement element)
        {
            element.Visualize(Visibility.Hidden);
        }

        public static void Collapse(this UIElement element)
        {
            element.Visualize(Visibility.Collapsed);
        }

        /// <summary>
        /// Uses CAnimation.DefaultFadingDuration (500 ms). The overloads below take the duration in
        /// milliseconds.
        /// </summary>
        public static void FadeIn(this UIElement element, Storyboard storyboard)
        {
            CAnimation.FadeInOut(storyboard, element, true, CAnimation.DefaultFadingDuration);
        }

        public static void FadeOut(this UIElement element, Storyboard storyboard)
        {
            CAnimation.FadeInOut(storyboard, element, false, CAnimation.DefaultFadingDuration);
        }

        public static void FadeIn(this UIElement element, Storyboard storyboard, int duration)
        {
            CAnimation.FadeInOut(storyboard, element, true, duration);
        }

        public static void FadeOut(this UIElement element, Storyboard storyboard, int duration)
        {
            CAnimation.FadeInOut(storyboard, element, false, duration);
        }
    }
}
