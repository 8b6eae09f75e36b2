/*
 * Declares a paired Mark and Unmark call for a canvas.
 */
namespace dalnetix.UI
{
    public interface IMarkableCanvas
    {
        void Mark();
        void Unmark();
    }
}
