/*
 * Declares key-down and key-up handlers that receive the key and a primary flag.
 */
namespace dalnetix
{
	public interface IPopupBase
	{
		void onKeyDown( int _key, bool _isPrimary );
		void onKeyUp( int _key, bool _isPrimary );
	}
}
