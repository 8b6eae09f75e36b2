/*
 * Holds chart values. DataValue pairs a number with short and long names. DataSet keeps a list of
 * values under an identifying tag and computes the average, minimum and maximum on every read.
 * SimulationSerial reads a source type, a layer number and a semicolon-separated list of numbers
 * from XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using dalnetix.Core.Extension;


namespace dalnetix.UI.Module.Chart
{
	public class DataValue
	{
		public Double Value;
		public String ShortName;
		public String Name;
		public String Unit;
		/// <summary>
		/// This constructor leaves Unit null.
		/// </summary>
		public DataValue(Double val, String sName, String name) {
			Value = val;
			ShortName = sName;
			Name = name;
		}
		public DataValue(Double val) {
			Value = val;
			ShortName = "";
			Name = "";
			Unit = "";
		}
	}
	public class DataSet
	{
		private Object tagID;
		private List<DataValue> values;
		private DataValue currentvalue;
		public DataSet(Object tag) {
			tagID = tag;
			values = new List<DataValue>();
			currentvalue = new DataValue(0.0);
		}
		
		public Object ID {
			get { return this.tagID; }
		}
		
		public List<DataValue> Values {
			get { return this.values; }
		}
		
		public DataValue CurrentValue {
			get { return this.currentvalue; }
			set { this.currentvalue = value; }
		}
		
		public Double Average {
			get { return this.GetAverage(); }
		}
		
		public Double Minimum {
			get { return this.GetMinimum(); }
		}

		public Double Maximum {
			get { return this.GetMaximum(); }
		}
		/// <summary>
		/// Sums every value and divides by the count; an empty list returns 0.
		/// </summary>
		private Double GetAverage() {
			Double avg = 0.0;
			foreach (DataValue value in values) {
				avg += value.Value;
			}
			if (values.Count > 0) return avg / values.Count;
			return 0.0;
		}

		/// <summary>
		/// Starts from Double.MaxValue so any value replaces it; an empty list returns 0 rather
		/// than that starting value.
		/// </summary>
		private Double GetMinimum() {
			Double min = Double.MaxValue;
			foreach (DataValue value in values) {
				if (min > value.Value) min = value.Value;
			}
			if (values.Count > 0) return min;
			return 0.0;
		}

		/// <summary>
		/// Double.MinValue is the most negative double, so any value replaces it; an empty list
		/// returns 0.
		/// </summary>
		private Double GetMaximum() {
			Double max = Double.MinValue;
			foreach (DataValue value in values) {
				if (max < value.Value) max = value.Value;
			}
			if (values.Count > 0) return max;
			return 0.0;
		}
	}
	
	public class DataRequestInfo {
		public object id = null;
		DataSourceType type;
		public DataRequestInfo() {
		}
	}
	
	class SimulationSerial
	{

		public DataSourceType DSType;
		public int Layer = 0;
		public List<Double> data;
		public SimulationSerial(XmlReader xml) 
		{
			data = new List<Double>();
			LoadXML(xml);
		}
		
		void LoadXML(XmlReader xml)
		{
			DSType = DSType.Parse<DataSourceType>(xml.GetAttribute("type"));
			// A missing or non-numeric layer gives 0.
			if (!int.TryParse(xml.GetAttribute("layer"), out Layer)) Layer = 0;
			string str_data = xml.GetAttribute("data");
		
			// Parts that do not parse are skipped, so "1;x;3" gives [1, 3]; double.TryParse uses
			// the current culture.
			string[] segs = str_data.Split(';');
			data.Clear();
			foreach (string s in segs) {
				double d = 0;
				if (double.TryParse(s, out d))
				{
					data.Add(d);
				}
				
			}
		}
	}
}
