/*
 * Holds a numbered set of color presets, each an id plus an RGB value, and reads and writes it as
 * XML. The format is a "set" element with an id attribute that contains "rgb_preset" children,
 * each with id, red, green and blue attributes. UpdatePreset edits the first preset with a
 * matching id or appends a new one.
 */
using dalnetix.Data;
using System.Collections.Generic;
using System.Xml;

namespace dalnetix.UI.Popup
{
    public class ColorPreset 
    {
        public int ID;
        public RGBValue RGB;

        public ColorPreset(int id, RGBValue rgb)
        {
            ID = id;
            RGB = rgb;
        }

        /// <summary>
        /// Writes a single self-contained rgb_preset element. The caller is responsible for the
        /// enclosing set element.
        /// </summary>
        public void WriteXML(XmlWriter xml)
        {
            xml.WriteStartElement("rgb_preset");

            xml.WriteAttributeString("id", ID.ToString());
            xml.WriteAttributeString("red", RGB.ColorRed.ToString());
            xml.WriteAttributeString("green", RGB.ColorGreen.ToString());
            xml.WriteAttributeString("blue", RGB.ColorBlue.ToString());

            xml.WriteEndElement();
        }
    }

    public class ColorSet
    {
        public int ID;
        public List<ColorPreset> ColorPresets;

        public ColorSet(XmlReader xml) 
        {
            ColorPresets = new List<ColorPreset>();

            ReadXML(xml);
        }

        public ColorSet(int id)
        {
            ColorPresets = new List<ColorPreset>();

            ID = id;
        }

        /// <summary>
        /// For example, with presets 1 and 2, UpdatePreset(2, c) recolors preset 2 in place, while
        /// UpdatePreset(5, c) appends a new preset 5.
        /// </summary>
        public void UpdatePreset(int id, RGBValue color)
        {
            foreach (ColorPreset preset in ColorPresets)
            {
                if (preset.ID == id)
                {
                    preset.RGB = color;
                    return;
                }
            }

            ColorPresets.Add(new ColorPreset(id, color));
        }

        public void WriteXML(XmlWriter xml)
        {
            xml.WriteStartElement("set");

            xml.WriteAttributeString("id", ID.ToString());

            foreach (ColorPreset preset in ColorPresets)
            {
                preset.WriteXML(xml);
            }

            xml.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader to be positioned on the set element. An id attribute that is missing
        /// or not numeric makes TryParse write 0 into ID.
        /// </summary>
        public void ReadXML(XmlReader xml)
        {
            if (xml.HasAttributes)
                int.TryParse(xml.GetAttribute("id"), out ID);

            // An empty element such as <set id="1"/> has no children and no end tag. Returning
            // here stops the loop from reading on into sibling nodes.
            if (xml.IsEmptyElement)
                return;

            while (xml.Read()) 
            {
                switch (xml.NodeType) 
                {
                    // Other end tags are passed over. Only the set's closing tag ends the read.
                    case XmlNodeType.EndElement:
                        if (xml.Name == "set")
                            return;
                        break;

                    case XmlNodeType.Element:

                        switch (xml.Name) 
                        {
                            case "rgb_preset" :
                                int nodeID = 0;
                                // Any attribute that is missing or out of range reads as 0. For
                                // example, red="300" does not fit in a byte and becomes 0.
                                int.TryParse(xml.GetAttribute("id"), out nodeID);
                                byte nodeRed = 0;
                                byte.TryParse(xml.GetAttribute("red"), out nodeRed);
                                byte nodeGreen = 0;
                                byte.TryParse(xml.GetAttribute("green"), out nodeGreen);
                                byte nodeBlue = 0;
                                byte.TryParse(xml.GetAttribute("blue"), out nodeBlue);

                                // Presets are appended without checking ids. Duplicate ids in the
                                // XML produce duplicate entries, and UpdatePreset then changes
                                // only the first of them.
                                ColorPresets.Add(new ColorPreset(nodeID, new RGBValue(nodeRed, nodeGreen, nodeBlue)));
                                break;
                        }
                        break;
                }
            }
        }
    }
}
