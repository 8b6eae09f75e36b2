/*
 * Extension methods that disable and later re-enable the elements around a panel, so that the
 * panel acts as a modal layer. Walking up the tree, each step disables the siblings of the current
 * panel and the siblings of its parent panel. Each element it disables is marked with
 * DisabledByModalPanel, and the enable pass restores only marked elements. Elements that were
 * already disabled keep their state. The walk stops early at the first parent that is not a Panel.
 * GetParent and GetParents fix the generic ancestor lookups to Panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace dalnetix.UI.Extension
{
    public static class PanelExtensions
    {
        /// <summary>
        /// Marker registered with Panel as owner type and a default of false. It is set on any
        /// UIElement the disable pass switches off, so the enable pass can tell those elements
        /// apart from ones disabled elsewhere.
        /// </summary>
        public static readonly DependencyProperty DisabledByModalPanelProperty =
            DependencyProperty.Register("DisabledByModalPanel", typeof(bool), typeof(System.Windows.Controls.Panel), new PropertyMetadata(false));

        /// <summary>
        /// Level counts how many ancestor steps to handle. With level 2, the siblings of the panel
        /// and of its parent are disabled, and then the same is done one step higher, starting from
        /// the parent. Level 0 or less does nothing.
        /// </summary>
        public static void DisableParentChildrenAndSiblings(this System.Windows.Controls.Panel panel, int level)
        {
            if (level > 0)
            {
                var parentPanel = panel.Parent as System.Windows.Controls.Panel;
                if (parentPanel != null)
                {
                    foreach (UIElement child in parentPanel.Children)
                    {
                        // Elements that are already disabled are skipped and left unmarked, so the
                        // later enable pass will not switch them on.
                        if (child != panel && child.IsEnabled)
                        {
                            child.IsEnabled = false;
                            child.SetValue(DisabledByModalPanelProperty, true);
                        }
                    }

                    var grandParentPanel = parentPanel.Parent as System.Windows.Controls.Panel;
                    if (grandParentPanel != null)
                    {
                        foreach (UIElement child in grandParentPanel.Children)
                        {
                            // The parent is excluded because it holds the panel, so the path down
                            // to the modal panel stays enabled.
                            if (child != panel.Parent && child.IsEnabled)
                            {
                                child.IsEnabled = false;
                                child.SetValue(DisabledByModalPanelProperty, true);
                            }
                        }
                    }

                    if (level > 1)
                        DisableParentChildrenAndSiblings(parentPanel, level - 1);
                }
            }
        }

        /// <summary>
        /// Mirror of DisableParentChildrenAndSiblings. It must be called with the same level to
        /// restore exactly the elements that pass marked.
        /// </summary>
        public static void EnableParentChildrenAndSiblings(this System.Windows.Controls.Panel panel, int level)
        {
            if (level > 0)
            {
                var parentPanel = panel.Parent as System.Windows.Controls.Panel;
                if (parentPanel != null)
                {
                    foreach (UIElement child in parentPanel.Children)
                    {
                        // Only elements that are still disabled and carry the marker are restored,
                        // and the marker is cleared so a second call does nothing.
                        if (child != panel && !child.IsEnabled && (bool)child.GetValue(DisabledByModalPanelProperty))
                        {
                            child.IsEnabled = true;
                            child.SetValue(DisabledByModalPanelProperty, false);
                        }
                    }

                    var grandParentPanel = parentPanel.Parent as System.Windows.Controls.Panel;
                    if (grandParentPanel != null)
                    {
                        foreach (UIElement child in grandParentPanel.Children)
                        {
                            if (child != panel.Parent && !child.IsEnabled && (bool)child.GetValue(DisabledByModalPanelProperty))
                            {
                                child.IsEnabled = true;
                                child.SetValue(DisabledByModalPanelProperty, false);
                            }
                        }
                    }

                    if (level > 1)
                        EnableParentChildrenAndSiblings(parentPanel, level-1);
                }
            }
        }

        public static System.Windows.Controls.Panel GetParent(this System.Windows.Controls.Panel panel, int level)
        {
            // Delegates to the generic overload with Panel as the type argument.
            return panel.GetParent<System.Windows.Controls.Panel>(level);
        }

        public static System.Windows.Controls.Panel[] GetParents(this System.Windows.Controls.Panel panel, int level)
        {
            return panel.GetParents<System.Windows.Controls.Panel>(level);
        }
    }
}
