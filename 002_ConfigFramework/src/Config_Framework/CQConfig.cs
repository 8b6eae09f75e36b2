namespace de.welvavia.config_framework
{
    /// <summary>
    /// Delegaterückgabe objekt über id einlesen
    /// </summary>
    /// <param name="_id">ID der CHsBase Klasse</param>
    /// <returns>aus _id resulttierende CHsBase Klasse</returns>
    public delegate CHsBase dGetObject(int _id);

    /// <summary>
    /// Delegaterückgabe loggen einer Fehlermeldung
    /// </summary>
    /// <param name="_msg">Fehlermeldungstext</param>
    public delegate void dLogError( string _msg );

    /// <summary>
    /// Delegaterückgabe Loggen einer Standardmeldung
    /// </summary>
    /// <param name="_msg">Standardnachrichtentext</param>
    public delegate void dLogMsg(string _msg);

    /// <summary>
    /// Delegaterückgabe übersetzen eines Textbausteins
    /// </summary>
    /// <param name="_key">Attribut zu übersetzender Text</param>
    /// <returns>übersetzte Representation des keyworts</returns>
    public delegate string dTranslate(string _key);

	/// <summary>
	/// Klasse CQConfig
	/// </summary>
    public class CQConfig
    {
        #region attributes
        /// <summary>
        /// Created on first access to FW. Delegates assigned through FW are seen by every caller,
        /// but new CQConfig() gives a separate instance with no delegates.
        /// </summary>
        private static CQConfig _FW;
        private dGetObject _dgoGetObject;
        private dLogError _eventLogError;
        private dLogMsg _eventLogMsg;
        private dTranslate _dtTranslate;
        #endregion

		/// <summary>
		/// Singleton property
		/// </summary>
        public static CQConfig FW
        {
            get
            {
                if (CQConfig._FW == null)
                {
                    CQConfig._FW = new CQConfig();
                }
                return CQConfig._FW;
            }
        }
        /// <summary>
        /// Delegatzuweisung GetObject
        /// </summary>
        public dGetObject dgoGetObject
        {
            // Write-only. Assigning null turns lookups off again, and GetObject then returns null.
            set
            {
                this._dgoGetObject = value;
            }
        }
        /// <summary>
        /// Eventzuweisung LogError
        /// </summary>
        public dLogError EventLogError
        {
            set
            {
                this._eventLogError = value;
            }
        }
        /// <summary>
        /// Eventzuweisung LogMsg
        /// </summary>
        public dLogMsg EventLogMsg
        {
            set
            {
                this._eventLogMsg = value;
            }
        }
        /// <summary>
        /// Delegatzuweisung dTranslate
        /// </summary>
        public dTranslate dtTranslate
        {
            set
            {
                this._dtTranslate = value;
            }
        }

		/// <summary>
		/// statischer CTOR
		/// </summary>
        static CQConfig()
        {
        }

		/// <summary>
		/// CTOR
		/// </summary>
        public CQConfig()
        {
        }

        /// <summary>
        /// Holt von der aufrufenden Klasse das CHsBase Objekt mittels ID
        /// </summary>
        /// <param name="_id">ID des echten Wertes</param>
        /// <returns>CHsBase Klasse wenn Delegat zugewiesen oder ogf. Null</returns>
        public CHsBase GetObject(int _id)
        {
            // IDs of 0 or below never reach the delegate and yield null. ResolveLink treats that
            // as no selection.
            if (_id > 0 && this._dgoGetObject != null)
            {
                return this._dgoGetObject(_id);
            }
            return null;
        }

        /// <summary>
        /// Event zum Weiterreichen einer Fehlermeldung 
        /// </summary>
        /// <param name="_msg">Fehlermeldungstext</param>
        public void LogError(string _msg)
        {
            // Without a handler the message is silently dropped. This includes errors logged
            // before EventLogError is assigned, for example while an image manager reads its
            // folders.
            if (this._eventLogError != null)
            {
                this._eventLogError(_msg);
            }
        }

        /// <summary>
        /// Event zum Weiterreichen einer Standardmeldung 
        /// </summary>
        /// <param name="_msg">Standardnachrichtentext</param>
        public void LogMsg(string _msg)
        {
            // Without a handler the message is silently dropped.
            if (this._eventLogMsg != null)
            {
                this._eventLogMsg(_msg);
            }
        }

		/// <summary>
		/// Delegat zur weitergabe einer Übersetzung
		/// </summary>
		/// <param name="_key">Attribut wekches zu übersetzen ist.</param>
		/// <returns>Leerstring wenn der dtTranslate nicht gesetzt ist bzw. die Übersetzung</returns>
        public string Translate(string _key)
        {
            // Without a translator every key becomes an empty string. Image names then turn empty,
            // and CPluginImage falls back to its alternative text.
            if (this._dtTranslate != null)
            {
                return this._dtTranslate(_key);
            }
            return "";
        }

		/// <summary>
		/// Resolved einen generischen CHsBase-Link
		/// </summary>
		/// <param name="_link">zu resolvender Link</param>
		/// <param name="_id">associierte ID</param>
        public void ResolveLink(CPluginLink _link, int _id)
        {
            // A null link is ignored rather than throwing.
            if (_link == null)
            {
                return;
            }
            CHsBase hsbase = this.GetObject(_id);
            if (hsbase != null)
            {
                // The ID is set again here, so ResolveLink gives the same result when called
                // directly instead of through SetID.
                _link.ID = _id;
                // This may be null when the object's class does not override GetCaption.
                _link.Text = hsbase.GetCaption();
            }
            else
            {
                // An unresolved ID is stored as 0, so the link reads as no selection rather than a
                // dangling reference.
                _link.ID = 0;
                _link.Text = this.Translate("#link.no_selection");
            }
        }
    }
}
