/*
 * A tiler that fills every slot of its grid with a new default-constructed frame. For example, the
 * default Grid_2x3 design gets six frames. The Configuration constructor does not add any frames.
 */
using dalnetix.UI.Frame;
using System.Windows;

namespace dalnetix.UI.Panel
{
    public class PlainTiler<F> : Tiler<F>
      where F : CFrame, new()
    {
        public PlainTiler() : this(Design.Grid_2x3)
        {}

        public PlainTiler(Configuration configuration) : base(configuration)
        {}

        public PlainTiler(Design design) : base(design)
        {
            Initialize();
        }

        private void Initialize()
        {
            for (int i = 0; i < Slots; i++)
                Add(new F());
        }
    }
}
