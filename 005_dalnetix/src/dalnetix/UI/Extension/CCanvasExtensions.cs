/*
 * Extension methods that set or blank the content of three canvas control types and tie their
 * visibility to that content. SetContent stores the string and marks the control visible only when
 * the string is non-empty. The button also takes its active flag from the same test, and the icon
 * its enabled flag. ClearContent is SetContent with an empty string, so a cleared control ends
 * hidden and inactive. A null control is ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace dalnetix.UI.Extension
{
    public static class CCanvasExtensions
    {
        public static void ClearContent(this CText text)
        {
            if (text!=null)
            {
                text.SetContent(string.Empty);
            }
        }

        public static void ClearContent(this CButton button)
        {
            if (button != null)
            {
                button.SetContent(string.Empty);
            }
        }

        public static void ClearContent(this CIconVector icon)
        {
            if (icon != null)
            {
                icon.SetContent(string.Empty);
            }
        }

        public static void SetContent(this CText text, string content)
        {
            if (text!=null)
            {
                // Null and empty both count as no content, so either one hides the control.
                bool visible = !string.IsNullOrEmpty(content);

                text._text = content;
                text._visible = visible;
            }
        }

        public static void SetContent(this CButton button, string content)
        {
            if (button != null)
            {
                bool visible = !string.IsNullOrEmpty(content);

                button._text = content;
                button._active = visible;
                button._visible = visible;
            }
        }

        public static void SetContent(this CIconVector icon, string content)
        {
            if (icon != null)
            {
                bool visible = !string.IsNullOrEmpty(content);

                icon._icon = content;
                icon._enabled = visible;
                icon._visible = visible;
            }
        }
    }
}
