/*
 * Declares a vertical offset that a popup's visual parent exposes.
 */
namespace dalnetix.UI
{
    public interface IPopupVisualParent
    {
        double TopOffset { get; }
    }
}
