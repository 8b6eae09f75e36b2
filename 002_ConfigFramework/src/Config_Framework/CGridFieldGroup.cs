using System;
using System.Collections.Generic;
using System.Linq;

namespace de.welvavia.config_framework
{
	/// <summary>
	/// Klasse die in einer Grid zeile zur Zahlenformatierung hergenommen wird und NICHT im DTO gefuehrt ist.
	/// Beispiel: Adressen Analyser: 0/0 hat keine generische Bezeichner ("TGM"), wohl aber einzeln schon.
	/// </summary>
   public class CGridFieldGroup : CGridFieldBase
    {
        /// <summary>
        /// Used only when no constructor value is given. The constructor always overwrites it with
        /// _open.
        /// </summary>
        private bool _Open = true;
        private List<CGridFieldBase> _Childs = new List<CGridFieldBase>();

		/// <summary>
		/// CTOR
		/// </summary>
		/// <param name="_id">Identifikationszahl</param>
		/// <param name="_name">plugin_internal rausgegebener Wert ?</param>
		/// <param name="_open">initiales Grid-Setting, was angezeigt wird.</param>
        public CGridFieldGroup(int _id, string _name, bool _open)
        {
            this._Open = _open;
            this._LineType = GridLineType.Group;
            // A group has no value, member or comment. All three are null, not empty strings, so
            // Member and Comment return null for groups.
            this.Init(_id, _name, null, null, null);
        }
	
		/// <summary>
		/// Offenheit der Zeile
		/// </summary>
		/// <value>bool wert</value>
        public bool Open
        {
            get
            {
                return this._Open;
            }
            set
            {
                this._Open = value;
            }
        }
	
		/// <summary>
		/// Anzahl der Zeilen innerhalb der gruppe
		/// </summary>
		/// <value>int Wert</value>
        public int Count
        {
            get
            {
                return this._Childs.Count;
            }
        }

		/// <summary>
		/// Liefert ein bestimmtes Element
		/// </summary>
		/// <param name="_index">Zu holender Index</param>
		/// <returns>CGridFieldBase oder Null</returns>
        public CGridFieldBase GetItem(int _index)
        {
            // Negative or too-large indices return null instead of throwing. With three children,
            // GetItem(3) and GetItem(-1) both give null.
            if (_index >= 0 && _index < this._Childs.Count)
            {
                return this._Childs[_index];
            }
            return null;
        }

		/// <summary>
		/// Zeile hinzufügen
		/// </summary>
        public void Add(CGridFieldBase _child)
        {
            // Null and duplicate children are accepted without any check.
            this._Childs.Add(_child);
        }

		/// <summary>
		/// Fühgt die Zeile an der angebenen Stelle ein.
		/// </summary>
		/// <param name="index">Index der einzufügenden Zeile</param>
		/// <param name="child">Einzufügende Zeile</param>
        public void Insert(int index ,CGridFieldBase child)
        {
	        // An index that is out of range, including one equal to Count, appends instead of
	        // throwing. With three children, Insert(3, x) and Insert(-1, x) both add x at the end.
	        if (index >= 0 && index < this._Childs.Count )
	        {
                        this._Childs.Insert(index, child );
	        }
	        else
	        {
		        this._Childs.Add(child);
	        }
        }
    }

}
