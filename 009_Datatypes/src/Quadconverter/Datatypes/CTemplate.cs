using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// Datencontainer einer Vorlage
    /// </summary>
    public class CTemplate
    {
        /// <summary>
        /// Steuert, ob ein Timer bereitgestellt werden soll
        /// </summary>
        public bool has_timer;

        /// <summary>
        /// Liste an Slots
        /// </summary>
        public List<CSlot> slots;

        /// <summary>
        /// Liste der Parameter
        /// </summary>
        public List<CParameter> parameters;

        /// <summary>
        /// Liste an Designs
        /// </summary>
        public List<string> designs;

        /// <summary>
        /// Liste der Aktionen
        /// </summary>
        public List<CAction> actions;

        /// <summary>
        /// Anzahl an SubTemplates
        /// </summary>
        public int subTemplates;

        /// <summary>
        /// Vorlage nach String-ID suchen
        /// </summary>
        /// <param name="_id"></param>
        /// <param name="_tpls"></param>
        /// <returns></returns>
        public static CTemplate getTemplateByID(string _id, List<CTemplate> _tpls)
        {
            // A null list gives null, the same result as when no template matches.
            if (_tpls != null)
                foreach (CTemplate tpl in _tpls)
                {
                    // The string comparison is exact and case-sensitive, and the first template
                    // with that id is returned. A template whose id was set to null throws here.
                    if (tpl.id.Equals(_id))
                        return tpl;
                }
            return null;
        }


        /// <summary>
        /// Name
        /// </summary>
        public string caption = "";

        /// <summary>
        /// Beschreibung
        /// </summary>
        public string name = "";

        /// <summary>
        /// Vorlagen-ID (in Vorlagendatei)
        /// </summary>
        public string id = "";

        /// <summary>
        /// Interne ID
        /// </summary>
        public string internalID = "";

        /// <summary>
        /// leerer Konstruktor
        /// </summary>
        public CTemplate()
        {
            // The lists start empty rather than null, so a template can be filled without checks.
            slots = new List<CSlot>();
            parameters = new List<CParameter>();
            designs = new List<string>();
            actions = new List<CAction>();
        }

        /// <summary>
        /// IDs entscheiden über Gleichheit
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Only the id is compared, so two templates with different captions, slots or actions
            // still count as equal when their ids match.
            return this.id == ((CTemplate)obj).id;
        }

        public override string ToString()
        {
            // Example: caption "Licht" with id "L1" gives "Licht [L1]".
            return caption + " [" + this.id + "]";
        }

    }
}
