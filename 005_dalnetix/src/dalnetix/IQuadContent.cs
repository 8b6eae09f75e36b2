/*
 * Declares content that takes three kinds of raw byte data, key/value broadcasts and control
 * calls, and that is initialized with an id and a title, run on a WPF Canvas and shown at a
 * position.
 */
using System.Windows.Controls;

namespace dalnetix
{
	public interface IQuadContent
	{
		void onProjectData( byte[] _data );
		void onUserDefData( byte[] _data );
        void onDesignData( byte[] _data );
        void init( int _id, string _title );
		void run( Canvas _display );
		void show( int _pos );
		void clear();
        void onBroadcast(string _key, string _value);
        void onAbortAction();
        void onHaltPlugin();
        void onSetConfigState(bool _state);

        int _id { get; set; }
        string _title { get; set; }
    }
}
