/*
 * Declares a keyboard-driven field with a focus flag and command and character input.
 */
namespace dalnetix
{
	public interface IAlphaField
	{
        bool _focus { get; set; }

		void onKeyboardCmd( int _cmd );
        void onKeyboardChar(string _char);
    }
}
