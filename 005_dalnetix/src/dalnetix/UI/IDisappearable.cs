/*
 * Declares one call that makes the implementer disappear.
 */
namespace dalnetix.UI
{
    public interface IDisappearable
    {
        void Disappear();
    }
}
