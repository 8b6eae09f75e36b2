/*
 * Draws a chart legend from two icon templates. ChartLegendData reads the templates from the
 * ico_legend_serial and ico_legend_serial_color elements. ChartLegend builds both icons; run
 * places them on a parent canvas, uses IconName for the series icon when it is set, and picks the
 * color swatch from the bar color and layout.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;


namespace dalnetix.UI.Module.Chart
{
	public class ChartLegendData
	{
		#region Member Variables
		internal CIconVectorData icoLegendSerialData;
		internal CIconVectorData icoLegendSerialColorData;
		#endregion
		
				
		#region Constructors
        public ChartLegendData(XmlReader _xml) {
        	this.loadXmlData(_xml);
        }
        #endregion
        
		#region Private Methods
		
        /// <summary>
        /// Reads to the end of the reader; other elements are ignored, and a repeated element
        /// overwrites the earlier one.
        /// </summary>
        private void loadXmlData(XmlReader _xml) {
			_xml.MoveToContent();
			while (_xml.Read()) {
				switch(_xml.NodeType)
				{
					case XmlNodeType.Element:
					{
						switch (_xml.Name)
						{
							case "ico_legend_serial":
							{
								icoLegendSerialData = new CIconVectorData(_xml);
								break;
							}
							case "ico_legend_serial_color":
							{
								icoLegendSerialColorData = new CIconVectorData(_xml);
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
	public class ChartLegend
	{
		#region Member Variables
		private CIconVector icoLegendSerial;
		private CIconVector icoLegendSerialColor;
		#endregion
		
		#region Property
		internal String IconName {get;set;}
		
		#endregion
		
		public ChartLegend(ChartLegendData _data)
		{
			icoLegendSerial = new CIconVector(_data.icoLegendSerialData);
			icoLegendSerialColor = new CIconVector(_data.icoLegendSerialColorData);
		}
		
		public void run(Canvas _parent , BAR_COLOR _color, LAYOUT_TYPE _ltype)
		{
			icoLegendSerial.run(_parent);
			// An empty IconName keeps the icon from the template.
			if (!String.IsNullOrEmpty(IconName)) icoLegendSerial._icon = IconName;
			
			icoLegendSerialColor.run(_parent);
			icoLegendSerialColor._icon = BarChart_BarIconData.GetLegendIconName(_color, _ltype);
		}
		
		public void clear()
		{
			icoLegendSerial.clear();
			icoLegendSerialColor.clear();
		}
	}
}
