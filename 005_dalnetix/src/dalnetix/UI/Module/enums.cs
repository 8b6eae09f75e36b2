/*
 * Lists bar colours and the single-layer and two-layer layout choices.
 */
namespace dalnetix.UI.Module
{
	public enum BAR_COLOR
	{
		RED,
		GREEN,
		BLUE,
		YELLOW,
		GRAY
	}

	public enum LAYOUT_TYPE
	{
		LAYER_SINGLE,
		LAYER_1,
		LAYER_2,
		LAYER_BOTH,
	}
}
