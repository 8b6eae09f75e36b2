using System;

namespace de.welvavia.config_framework
{
    /// <summary>
    /// Delegat um den Status einer Zeile in der Grid zu ändern oder die Zeile auszuschalten.
    /// </summary>
    /// <param name="_sender">der Sender, welches die Grid "_gridLine" betrifft</param>
    /// <param name="_gridLine">bestimmte Grid-Zeile, welche neu zu zeichnen bzw. zu invalidieren ist.</param>
    public delegate void ChangeState(CGridFieldBase _sender, object _gridLine);

	/// <summary>
	/// Klasse CGridFieldBase
	/// </summary>
    public class CGridFieldBase
    {
        //General variables
        private int _ID;
        /// <summary>
        /// Holds the value shown in the row. The setter of Object replaces it without calling
        /// OnChangeState.
        /// </summary>
        private object _Object;
        private string _Text = "";
        private string _Member = "";
        private string _Comment = "";
        private bool _Visible = true;
        private bool _Enabled = true;
        protected GridLineType _LineType;
        /// <summary>
        /// CGridFieldList fills this with its list items. The other field classes leave it null, so
        /// callers of Extended must expect null.
        /// </summary>
        protected object[] _Extended;

        /// <summary>
        /// Passed as the second argument to OnChangeState. It is null until GridLine is set and
        /// again after Clear.
        /// </summary>
        private object _GridLine;
		/// <summary>
		/// Event zur Zeilenzeichenmanipulation "Change-State"
		/// </summary>
        public ChangeState OnChangeState;

		/// <summary>
		/// ID der übergeordneten Group
		/// </summary>
		/// <value>ID als int</value>
        public int ID
        {
            get
            {
                return this._ID;
            }
        }
		/// <summary>
		/// Darzustellendes Wort
		/// </summary>
		/// <value>Anzeige in Gridzelle</value>
        public string Text
        {
            get
            {
                return this._Text;
            }
        }
		/// <summary>
		/// Auslesegegenstand (Value)
		/// </summary>
		/// <value>Objectttyp, kann später rekastet werden.</value>
        public object Object
        {
            get
            {
                return this._Object;
            }
            set
            {
                this._Object = value;
            }
        }
		/// <summary>
		/// Feldname in welches der Value exportiert wird.
		/// </summary>
		/// <value>Feldnamen, was konvertiert und normal raus geht als String</value>
        public string Member
        {
            get
            {
                return this._Member;
            }
        }
		/// <summary>
		/// Infoanzeige bei der Feldanzeige
		/// </summary>
		/// <value>Infotext als string</value>
        public string Comment
        {
            get
            {
                return this._Comment;
            }
        }
		/// <summary>
		/// Zeilentyp des Grids
		/// </summary>
		/// <value>Enumerator zur Representation der jeweiligen Gridfelder</value>
        public GridLineType LineType
        {
            get
            {
                return this._LineType;
            }
        }
		/// <summary>
		/// Erweiterte Feld (Arrayname?)
		/// </summary>
		/// <value>Feldnamen, was konvertiert und normaler raus geht als Object ?</value>
        public object[] Extended
        {
            get
            {
                return this._Extended;
            }
        }
		/// <summary>
		/// Sichtbarkeit des klassenerbenden Gridfeldes
		/// </summary>
		/// <value>bool Wert</value>
        public bool Visible
        {
            get
            {
                return this._Visible;
            }
            set
            {
                // The new value is stored before the callback runs, so a handler reading Visible
                // sees the new state. The callback also fires when the value does not change.
                this._Visible = value;
                if (this.OnChangeState != null)
                {
                    this.OnChangeState(this, this._GridLine);
                }
            }
        }
		/// <summary>
		/// Aktiviertheit des klassenerbenden Gridfeldes
		/// </summary>
		/// <value>bool wert</value>
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                // Same order as Visible: store first, then notify, even when the value is
                // unchanged.
                this._Enabled = value;
                if (this.OnChangeState != null)
                {
                    this.OnChangeState(this, this._GridLine);
                }
            }
        }
		/// <summary>
		/// property zum setzen der gridline
		/// </summary>
		/// <value>objektdefinierte klasse</value>
        public object GridLine
        {
            set
            {
                this._GridLine = value;
            }
        }

		/// <summary>
		/// Initialsierung durch Überklasse
		/// </summary>
        public void Label(string name, string comment)
        {
            // Only text and comment change. ID, object, member and line type keep the values set
            // by Init.
            this._Text = name;
            this._Comment = comment;
        }

		/// <summary>
		/// Objektzuweisungsinitialisierungsmethode
		/// </summary>
		/// <param name="_id">ID der referenzierten CHsBase Klasse</param>
		/// <param name="_name">die zu beschriftende Zeile</param>
		/// <param name="_value">Objekthaltendes Konfrontat des Types CHsBase</param>
		/// <param name="_Member">Feldnamenstring des zu befüllenden DTO-Feldes</param>
		/// <param name="_Comment">Kommentar als Info für die Anzeige</param>
        protected void Init(int _id, string _name, object _value, string _Member, string _Comment)
        {
            // Init sets five values but never the line type. Subclasses assign _LineType
            // themselves, or it stays at Standard, the enum's default.
            this.SetID(_id);
            this._Text = _name;
            this._Object = _value;
            this._Member = _Member;
            this._Comment = _Comment;
        }

		/// <summary>
		/// Setzt das Feld von einer Gridline zurück.
		/// Damit ist das Gridfeld wieder verwendaber
		/// </summary>
        public virtual void Clear()
        {
            // Only the grid line is dropped. OnChangeState stays attached, so later Visible or
            // Enabled changes still call the handler, with a null line.
            this._GridLine = null;
        }

		/// <summary>
		/// Setzt die ID
		/// </summary>
		/// <param name="_id">zu setzende ID</param>
        private void SetID(int _id)
        {
            this._ID = _id;
        }
    }
}
