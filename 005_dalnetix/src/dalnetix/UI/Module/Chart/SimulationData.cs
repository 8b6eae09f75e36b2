/*
 * Parses serial elements from XML into SimulationSerial entries and answers single values by data
 * source type, layer and index, falling back to the caller's default whenever nothing matches.
 */
using System.Collections.Generic;
using System.Xml;

namespace dalnetix.UI.Module.Chart
{
	public class SimulationData
	{
		private List<SimulationSerial> series;

		public SimulationData (XmlReader _xml)
		{
			this.series = new List<SimulationSerial> ();					
			this.LoadData (_xml);
		}

		private void LoadData(XmlReader xml)
		{
			series.Clear();
			
			xml.MoveToContent();
			if (xml.HasAttributes) {
				int left;						
				int.TryParse (xml.GetAttribute ("left"), out left);
			}
			
			while (xml.Read ()) {
				switch (xml.NodeType) {
				case XmlNodeType.Element:
					switch (xml.Name) {
					case "serial":
						SimulationSerial serial = new SimulationSerial (xml);
						series.Add(serial);
					break;
					}
					break;										
				}
			}
		}

		/// <summary>
		/// Returns def_value when no serial matches, or when no is negative or past the end; for
		/// example, a serial holding 24 values answers no 0 to 23 and gives def_value for 24.
		/// </summary>
		public double GetValue(DataSourceType type, int layer, int no, double def_value) {
			
			SimulationSerial serial = GetSimulationSerial (type,layer);
			if (serial != null) {
				if (no >= 0 && serial.data.Count > no) {
					return serial.data[no];
				} else {
					return def_value;
				}
			} else {
				return def_value;
			}
			
			
		}


		/// <summary>
		/// Linear scan where the first match wins if several serials share a type and layer;
		/// returns null when none match.
		/// </summary>
		private SimulationSerial GetSimulationSerial(DataSourceType type, int layer) {
			foreach (SimulationSerial simSerial in series) {
				if (simSerial.DSType == type && simSerial.Layer == layer) {
					return simSerial;
				}
			}
			return null;
		}

	}
}
