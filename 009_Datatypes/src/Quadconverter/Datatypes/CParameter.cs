/*
 * Describes one parameter: its id, display text, value type and allowed numeric range.
 */
using Quadconverter;
using Quadconverter.OutputFiles;

namespace Quadconverter.Datatypes
{
    public class CParameter
    {
        public enum ParameterType
        {
            pt_text,        // text as string
            pt_integer,     // integer value
            pt_float,       // float value
            pt_icon         // icon for icon selection dialog
        }

        public ParameterType type;

        public string id = "";
        public string text = "";

        /// <summary>
        /// The full double range means no limit until other bounds are set.
        /// </summary>
        public double minValue = double.MinValue;
        public double maxValue = double.MaxValue;

        public CParameter()
        {
        }

        /// <summary>
        /// Matching ignores case, so "Integer" selects pt_integer; an unknown string leaves type
        /// unchanged, which for a new object is pt_text, the enum's first value.
        /// </summary>
        public void SetParameterType(string _str)
        {
            switch (_str.ToLower())
            {
                case "text"    : type = ParameterType.pt_text;     break;
                case "integer" : type = ParameterType.pt_integer;  break;
                case "float"   : type = ParameterType.pt_float;    break;
                case "icon"    : type = ParameterType.pt_icon;     break;
            }
        }

        public override string ToString()
        {
            return this.text + " [" + this.id + "]";
        }
    }

}
