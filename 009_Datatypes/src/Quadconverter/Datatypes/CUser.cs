using System;

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// Datencontainer eines Benutzers
    /// </summary>
    public class CUser
    {
        /// <summary>
        /// Bezeichnung
        /// </summary>
        public string caption = "";

        /// <summary>
        /// Gruppen-ID
        /// </summary>
        public long id;

        /// <summary>
        /// Benutzergruppe
        /// </summary>
        public UInt64 usergrp;

        /// <summary>
        /// name (login)
        /// </summary>
        public string name = "";

        /// <summary>
        /// Passwort
        /// </summary>
        public string pw = "";

        /// <summary>
        /// Stationsmodus-Administrator
        /// </summary>
        public bool su;

        /// <summary>
        /// Möglichkeit Synchro-Visu zurückzusetzen
        /// </summary>
        public bool rsy;

        /// <summary>
        /// Ermöglicht das Zurückstellen der Quad-Visu aus dem Bedienmodus
        /// </summary>
        public bool rsu;

        /// <summary>
        /// Verriegelung aufheben
        /// </summary>
        public bool rno;

        /// <summary>
        /// leerer Konstruktor
        /// </summary>
        public CUser()
        {
        }

        /// <summary>
        /// This is the display text of a user, and neither the login name nor the password is part
        /// of it.
        /// </summary>
        public override string ToString()
        {
            // Example: caption "Gast" with id 3 gives "Gast [3]".
            return caption + " [" + id.ToString() + "]";
        }
    }
}
