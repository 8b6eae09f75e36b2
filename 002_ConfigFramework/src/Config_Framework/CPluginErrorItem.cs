namespace de.welvavia.config_framework
{
    using System.Collections.Generic;
    using System;

	/// <summary>
	/// Klasse CPluginErrorItem
	/// </summary>
    public class CPluginErrorItem
    {
        private EPluginErrorMsgType _Message;

		/// <summary>
		/// Typ der Fehlermeldung
		/// </summary>
        public EPluginErrorMsgType Message
        {
            get
            {
                return this._Message;
            }
        }
		
		/// <summary>
		/// Textliche Darstellung der Fehlermeldung
		/// </summary>
		/// <value>Fehlermeldungstext</value>
        public string Text
        {
            get
            {
                return this._Text;
            }
        }

        private string _Text = "";

		/// <summary>
		/// CTOR
		/// </summary>
		/// <param name="_msg">Typ der Fehlermeldung</param>
		/// <param name="_text">zu übergebende Beschreibung</param>
        public CPluginErrorItem(EPluginErrorMsgType _msg, string _text)
        {
            this._Message = _msg;
            this._Text = _text;
        }

		/// <summary>
		/// Sendet Nachricht an logger
		/// </summary>
		/// <param name="errors">(optional) Fehlerliste des Plugins</param>
		/// <param name="logType">Typ der Log-Nachricht</param>
		/// <param name="type">Typ der logenden Klasse</param>
		/// <param name="message">Nachrichtentext</param>
		/// <param name="name">Name der das Ereignis auslösenden Klasse</param>
		/// <param name="text">optional zu übergebender Text</param>
        public static void Log(
				IList<CPluginErrorItem> errors, 
				EPluginErrorMsgType logType, 
				Type type, 
				string message, 
				string name, 
				string text )
        {
            // For a type named Foo, with message "m", name "n" and text "t", this gives "Foo: m: n
            // [t].". Null strings become empty, but a null type throws.
            string errMsg = type.Name + ": " + message + ":" + " " +	name + " " + "[" +	text + "]" + ".";

            // Add the error message to the global Framework error logging system 
            CQConfig.FW.LogError(errMsg);

            // The framework log always receives the message. The error list is optional and only
            // collects an item when one is passed.
            if (errors != null)
            {
                errors.Add(new CPluginErrorItem(logType, errMsg));
            }
        }
    }
}
