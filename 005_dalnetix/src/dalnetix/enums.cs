/*
 * Lists client kinds, with ctUnknown as the zero default, and three shape kinds.
 */
namespace dalnetix
{
	public enum clientType
	{
		ctUnknown,
		ctQuadClient,
		ctPluginClient
	}

	public enum SHAPE_TYPE
	{
		RECTANGLE,
		CIRCLE,
		ELLIPSE
	}
}
