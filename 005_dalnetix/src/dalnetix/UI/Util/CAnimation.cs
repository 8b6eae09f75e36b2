/*
 * Builds a single opacity animation between 0 and 1, adds it to the caller's storyboard and starts
 * the storyboard. The target's enabled state is switched when the fade starts.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace dalnetix.UI.Util
{
    public static class CAnimation
    {
        #region Constants

        /// <summary>
        /// Milliseconds, because the duration is built as a TimeSpan from milliseconds.
        /// </summary>
        public const short DefaultFadingDuration = 500;
        #endregion

        #region Animation

        public static void FadeInOut(Storyboard _storyboard, DependencyObject _ctrl, bool _fade, int _duration)
        {
            // Targets that are not UIElements are ignored, and the storyboard is not started.
            if (_ctrl is UIElement)
            {
                var animation = new DoubleAnimation();
                // IsEnabled changes immediately rather than when the fade ends. A fade-in target
                // can be used at once, and a fade-out target stops responding as it begins to
                // fade.
                if (_fade)
                {
                    animation.From = 0;
                    animation.To = 1;
                    (_ctrl as UIElement).IsEnabled = true;
                }
                else
                {
                    (_ctrl as UIElement).IsEnabled = false;
                    animation.From = 1;
                    animation.To = 0;
                }
                animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, _duration));

                Storyboard.SetTarget(animation, _ctrl);
                Storyboard.SetTargetProperty(animation,
                      new PropertyPath(UIElement.OpacityProperty));

                // Earlier children are not removed, so Begin also replays any animations already
                // in this storyboard.
                _storyboard.Children.Add(animation);

                _storyboard.Begin();
            }

        }
        #endregion
    }
}
