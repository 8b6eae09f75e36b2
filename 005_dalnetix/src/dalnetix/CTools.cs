// Helpers of the Quad controls.
using System.Windows.Media;

namespace dalnetix
{
    public static class CTools
    {
        /// <summary> Colour of a hex string [AA]RRGGBB (red for null). </summary>
        public static Color String2Color(string _data)
        {
            return CIconVectorShapeData.String2Color(_data);
        }
    }
}
