/*
 * Lists display counts; numbering starts at 1, so dtSingle, dtDouble and dtTriple equal 1, 2 and
 * 3.
 */
namespace dalnetix.UI.Frame
{
    public enum DISPLAY_TYPE
    {
        dtSingle = 1,
        dtDouble,
        dtTriple
    }
}
