// Datencontainer eines Slots einer Vorlage (interface.xml <slot id type/>).
namespace Quadconverter.Datatypes
{
    public class CSlot
    {
        /// <summary>
        /// In client_project.xml, st_ko_read and st_ko_text slots are written as a "tag" attribute.
        /// Every other slot type is written as "id".
        /// </summary>
        public enum Slottype
        {
            st_constant,    // KO, das geschrieben wird
            st_ko_read,     // KO, das nur gelesen wird
            st_ko_text,     // KO mit Text
            st_scene,       // Szene
            st_sequence     // Sequenz
        }

        public string id = "";
        public Slottype type;

        public CSlot()
        {
        }

        /// <summary>
        /// The enum prints by name, e.g. id "a1" of type st_scene gives "a1 [st_scene]".
        /// </summary>
        public override string ToString()
        {
            return this.id + " [" + this.type + "]";
        }
    }
}
