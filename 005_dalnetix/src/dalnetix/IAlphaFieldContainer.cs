/*
 * Declares a container that receives keyboard commands with their key and value-change notices.
 */
namespace dalnetix
{
	public interface IAlphaFieldContainer
	{
		void onKeyboardCmd( int _cmd, int _key );
        void onValueChanged();
    }
}
