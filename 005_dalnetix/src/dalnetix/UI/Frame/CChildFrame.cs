/*
 * Base class for frames that hold a settable reference to their controller frame.
 */
namespace dalnetix.UI.Frame
{
    public abstract class CChildFrame : CFrame
    {
        public virtual CChildControllerFrame Controller { get; set; }

        public CChildFrame()
        {
        }
    }
}
