/*
 * Shows minimum, maximum and average statistics as three columns of icons and labels.
 * ChartStatisticInfoData reads the layout attributes, icon names and text templates from XML.
 * ChartStatisticInfo builds the icons and labels, placing column k at left + k×width/count. The
 * single-layer layout has one row of value labels; any other layout has two. The write-only value
 * properties format the number with one decimal and the matching unit, so Unit1 and Unit2 should
 * be set before any value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace dalnetix.UI.Module.Chart
{
	class ChartStatisticInfoData
	{
		#region Member Variables
		/// <summary>
		/// Names of the icons for the min, max and average columns, read from the root attributes.
		/// </summary>
		internal String icoNameMin = "";
		internal String icoNameMax = "";
		internal String icoNameAverage = "";
		internal CIconVectorData ico_InfoMin_Data;
		internal CIconVectorData ico_InfoMax_Data;
		internal CIconVectorData ico_InfoAverage_Data;
		
		internal CTextData lbl_InfoMin_Data;
		internal CTextData lbl_InfoMin1_Data;
		internal CTextData lbl_InfoMin2_Data;
		internal CTextData lbl_InfoMax_Data;
		internal CTextData lbl_InfoMax1_Data;
		internal CTextData lbl_InfoMax2_Data;
		internal CTextData lbl_InfoAverage_Data;
		internal CTextData lbl_InfoAverage1_Data;
		internal CTextData lbl_InfoAverage2_Data;
		/// <summary>
		/// Number of columns the width is divided into; 3 unless the XML gives a positive count.
		/// </summary>
		internal int count = 3;
		internal int left;
		internal int top;
		internal double width;
		internal double height;
		#endregion
		
				
		#region Constructors
        public ChartStatisticInfoData(XmlReader _xml) {
        	this.loadXmlData(_xml);
        }
        #endregion
        
		#region Private Methods
		
        private void loadXmlData(XmlReader _xml) {
        	_xml.MoveToContent();
			
			// A missing, unparsable or non-positive count falls back to 3, which also keeps the
			// column-offset division from dividing by zero.
			if (!Int32.TryParse(_xml.GetAttribute("count"),out count) || count <= 0) count = 3;
			// A failed parse leaves these fields at 0.
			Int32.TryParse(_xml.GetAttribute("left"),out left);
			Int32.TryParse(_xml.GetAttribute("top"),out top);
			Double.TryParse(_xml.GetAttribute("width"),out width);
			Double.TryParse(_xml.GetAttribute("height"),out height);
			
			// XmlReader.GetAttribute returns null for a missing attribute, so these names can be
			// null.
			icoNameMin = _xml.GetAttribute("ico_min");
			icoNameMax = _xml.GetAttribute("ico_max");
			icoNameAverage = _xml.GetAttribute("ico_average");

			while (_xml.Read()) {
				switch(_xml.NodeType)
				{
					case XmlNodeType.Element:
					{
						switch (_xml.Name)
						{
							// The same element is passed to all three data objects, so the min,
							// max and average columns start from one template and are separated
							// only by the column offsets in the constructor.
							case "ico":
							{
								ico_InfoMin_Data = new CIconVectorData(_xml);
								ico_InfoMax_Data = new CIconVectorData(_xml);
								ico_InfoAverage_Data = new CIconVectorData(_xml);
								break;
							}
							case "txt":
							{
								lbl_InfoMin_Data = new CTextData(_xml);
								lbl_InfoMax_Data = new CTextData(_xml);
								lbl_InfoAverage_Data = new CTextData(_xml);
								break;
							}
							case "txt1":
							{
								lbl_InfoMin1_Data = new CTextData(_xml);
								lbl_InfoMax1_Data = new CTextData(_xml);
								lbl_InfoAverage1_Data = new CTextData(_xml);
								break;
							}
							case "txt2":
							{
								lbl_InfoMin2_Data = new CTextData(_xml);
								lbl_InfoMax2_Data = new CTextData(_xml);
								lbl_InfoAverage2_Data = new CTextData(_xml);
								break;
							}
						}
						break;
					}
				}
			}
		}
		#endregion
	}

	class ChartStatisticInfo
	{
		#region Member Variables
		internal CIconVector ico_InfoMin;
		internal CIconVector ico_InfoMax;
		internal CIconVector ico_InfoAverage;
		
		internal CText lbl_InfoMin1;
		internal CText lbl_InfoMin2;
		internal CText lbl_InfoMax1;
		internal CText lbl_InfoMax2;
		internal CText lbl_InfoAverage1;
		internal CText lbl_InfoAverage2;	
		#endregion
		
		#region Property
		internal String IconNameMin {
			get;
			set;
		}
		
		internal String IconNameMax {
			get;
			set;
		}
		
		internal String IconNameAverage {
			get;
			set;
		}
		
		/// <summary>
		/// Write-only: setting the value writes the formatted text straight into the label.
		/// </summary>
		internal Double MinValue1 {
			set { SetMinValue1(value); }
		}
		
		internal Double MinValue2 {
			set { SetMinValue2(value); }
		}
		
		internal Double MaxValue1 {
			set { SetMaxValue1(value); }
		}
		
		internal Double MaxValue2 {
			set { SetMaxValue2(value); }
		}
		
		internal Double AverageValue1 {
			set { SetAverageValue1(value); }
		}
		
		internal Double AverageValue2 {
			set { SetAverageValue2(value); }
		}
		
		internal String Unit1 {
			get;
			set;
		}
		
		internal String Unit2{
			get;
			set;
		}
		#endregion
		
		/// <summary>
		/// Columns sit at left, left+width/count and left+2×width/count, with each product
		/// truncated to an integer; left 10, width 300 and count 3 give offsets 10, 110 and 210.
		/// All offsets are added to the template positions.
		/// </summary>
		internal ChartStatisticInfo(ChartStatisticInfoData _data, LAYOUT_TYPE _type)
		{
			ico_InfoMin = new CIconVector(_data.ico_InfoMin_Data);
			ico_InfoMin._left += _data.left;
			ico_InfoMin._top += _data.top;
			ico_InfoMin._icon = _data.icoNameMin;
			
			ico_InfoMax = new CIconVector(_data.ico_InfoMax_Data);
			ico_InfoMax._left += (_data.left + (Int32) (_data.width / _data.count));
			ico_InfoMax._top += _data.top;
			ico_InfoMax._icon = _data.icoNameMax;
			
			ico_InfoAverage = new CIconVector(_data.ico_InfoAverage_Data);
			ico_InfoAverage._left += (_data.left + (Int32) ((2*_data.width)/ _data.count));
			ico_InfoAverage._top += _data.top;
			ico_InfoAverage._icon = _data.icoNameAverage;
			// The single-layer layout builds only the first row of labels from the txt templates;
			// the second-row labels stay null.
			if (_type == LAYOUT_TYPE.LAYER_SINGLE) {
				lbl_InfoMin1 = new CText(_data.lbl_InfoMin_Data);
				lbl_InfoMin1._left += _data.left;
				lbl_InfoMin1._top += _data.top;
				
				lbl_InfoMax1 = new CText(_data.lbl_InfoMax_Data);
				lbl_InfoMax1._left += (_data.left + (Int32) (_data.width / _data.count));
				lbl_InfoMax1._top += _data.top;
				
				lbl_InfoAverage1 = new CText(_data.lbl_InfoAverage_Data);
				lbl_InfoAverage1._left += (_data.left + (Int32) ((2*_data.width)/ _data.count));
				lbl_InfoAverage1._top += _data.top;
				
			} else {
				// Layered layouts take row one from txt1 and row two from txt2, both using the
				// same column offsets.
				lbl_InfoMin1 = new CText(_data.lbl_InfoMin1_Data);
				lbl_InfoMin1._left += _data.left;
				lbl_InfoMin1._top += _data.top;
				
				lbl_InfoMax1 = new CText(_data.lbl_InfoMax1_Data);
				lbl_InfoMax1._left += (_data.left + (Int32) (_data.width / _data.count));
				lbl_InfoMax1._top += _data.top;
				
				lbl_InfoAverage1 = new CText(_data.lbl_InfoAverage1_Data);
				lbl_InfoAverage1._left += (_data.left + (Int32) ((2*_data.width)/ _data.count));
				lbl_InfoAverage1._top += _data.top;
				
				lbl_InfoMin2 = new CText(_data.lbl_InfoMin2_Data);
				lbl_InfoMin2._left += _data.left;
				lbl_InfoMin2._top += _data.top;
				
				lbl_InfoMax2 = new CText(_data.lbl_InfoMax2_Data);
				lbl_InfoMax2._left += (_data.left + (Int32) (_data.width / _data.count));
				lbl_InfoMax2._top += _data.top;
				
				lbl_InfoAverage2 = new CText(_data.lbl_InfoAverage2_Data);
				lbl_InfoAverage2._left += (_data.left + (Int32) ((2*_data.width)/ _data.count));
				lbl_InfoAverage2._top += _data.top;
			}
		}
		
		/// <summary>
		/// The second-row labels exist only in layered layouts, so they are run only when not null.
		/// </summary>
		internal void run(Canvas _parent)
		{
			ico_InfoMin.run(_parent);
			ico_InfoMax.run(_parent);
			ico_InfoAverage.run(_parent);
			lbl_InfoMin1.run(_parent);
			lbl_InfoMax1.run(_parent);
			lbl_InfoAverage1.run(_parent);
			if (lbl_InfoMin2 != null) lbl_InfoMin2.run(_parent);
			if (lbl_InfoMax2 != null) lbl_InfoMax2.run(_parent);
			if (lbl_InfoAverage2 != null) lbl_InfoAverage2.run(_parent);
		}
		
		/// <summary>
		/// Each part is cleared and set to null behind a null check, so a second call does nothing.
		/// </summary>
		internal void clear()
		{
			if (ico_InfoMin != null) {
				ico_InfoMin.clear();
				ico_InfoMin = null;
			}
			if (ico_InfoMax != null) {
				ico_InfoMax.clear();
				ico_InfoMax = null;
			}
			if (ico_InfoAverage != null) {
				ico_InfoAverage.clear();
				ico_InfoAverage = null;
			}
			if (lbl_InfoMin1 != null) {
				lbl_InfoMin1.clear();
				lbl_InfoMin1 = null;
			}
			if (lbl_InfoMin2 != null) {
				lbl_InfoMin2.clear();
				lbl_InfoMin2 = null;
			}
			if (lbl_InfoMax1 != null) {
				lbl_InfoMax1.clear();
				lbl_InfoMax1 = null;
			}
			if (lbl_InfoMax2 != null) {
				lbl_InfoMax2.clear();
				lbl_InfoMax2 = null;
			}
			if (lbl_InfoAverage1 != null) {
				lbl_InfoAverage1.clear();
				lbl_InfoAverage1 = null;
			}
			if (lbl_InfoAverage2 != null) {
				lbl_InfoAverage2.clear();
				lbl_InfoAverage2 = null;
			}
		}
		#region Private Methods
		/// <summary>
		/// Writes the value with one decimal, a space and the unit, e.g. 12.345 with unit "kg"
		/// gives "12.3 kg".
		/// </summary>
		private void SetMinValue1(Double value) {
			lbl_InfoMin1._text = value.ToString("0.0") + " " + Unit1;
		}
		
		private void SetMinValue2(Double value) {
			lbl_InfoMin2._text = value.ToString("0.0") + " " + Unit2;
		}
		
		private void SetMaxValue1(Double value) {
			lbl_InfoMax1._text = value.ToString("0.0") + " " + Unit1;
		}
		
		private void SetMaxValue2(Double value) {
			lbl_InfoMax2._text = value.ToString("0.0") + " " + Unit2;
		}
		
		private void SetAverageValue1(Double value) {
			lbl_InfoAverage1._text = value.ToString("0.0") + " " + Unit1;
		}
		
		private void SetAverageValue2(Double value) {
			lbl_InfoAverage2._text = value.ToString("0.0") + " " + Unit2;
		}

		#endregion
	}
}
