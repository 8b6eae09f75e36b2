/*
 * A frame with no behavior of its own: its Start and Stop do nothing.
 */
namespace dalnetix.UI.Frame
{
    public sealed class CPaddingFrame : CFrame
    {
        public CPaddingFrame()
        {
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }
    }
}
