/*
 * Round gauge made of a scale icon, a rotating indicator, a value text and an optional info text,
 * all described by a nested Data parsed from XML. Instrument maps a reading onto the dial's arc.
 * Move formats the reading, converts it to an angle, unwraps that target so the needle crosses the
 * 0/360 seam without sweeping back around, and rotates the indicator from its previous angle. run
 * must be called before Move or Scale because it creates the visuals they use, and clear releases
 * them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using dalnetix.Data;
using dalnetix.UI.Panel;

namespace dalnetix.UI.Module
{
	public sealed class CircleMeter : CBaseClickArea
	{
		private static Data defaultData;
					
		/// <summary>
		/// Parsed description of this gauge; its Configuration, when present, sets the Instrument
		/// limits in the constructors.
		/// </summary>
		private Data data;		
		private CMutableIconVector scaleIcon;
		private CMutableIconVector indicator;
		private CText infoText;
		private CText valueText;
		/// <summary>
		/// Angle mapper; without a Configuration it is built for 270 to 90 degrees over values 0 to
		/// 10.
		/// </summary>
		private Instrument instrument;
		
		public CircleMeter() : base() {  }
		
		public CircleMeter(Data data) : base(data) 
		{
			this.data = data;
			
			if (data.Configuration != null) {
				this.instrument = new Instrument(data.Configuration.MinDegree, data.Configuration.MaxDegree, data.Configuration.MinValue, data.Configuration.MaxValue);
			} else {
				this.instrument = new Instrument();
			}						
		}
		
		/// <summary>
		/// A non-null configuration replaces the one held in data, so later reads such as the
		/// animation duration in run see it.
		/// </summary>
		public CircleMeter (Data data, Configuration configuration) : base(data)
		{	
			this.data = data;
			
			if (configuration != null) {
				
				this.data.Configuration = configuration;
				Configuration conf = this.data.Configuration;
				this.instrument = new Instrument(conf.MinDegree, conf.MaxDegree, conf.MinValue, conf.MaxValue);
			
			
			} else {				
				
				this.instrument = new Instrument();
			}		
		}
		
		/// <summary>
		/// Limits given directly; data.Configuration is neither read nor changed here.
		/// </summary>
		public CircleMeter(Data data, double minDegree, double maxDegree, int minValue, int maxValue) : base(data)
		{
			this.data = data;
			this.instrument = new Instrument(minDegree, maxDegree, minValue, maxValue);			
		}
		
		public Instrument Meter { get { return instrument; } }
		
		public CMutableIconVector Indicator { get { return indicator; } }
		
		/// <summary>
		/// Composite format for the value text, with the reading as argument 0; for example,
		/// {0:0.0} turns 42.26 into 42.3.
		/// </summary>
		public string DatumPattern { get; set; }		
		
		public string Info {
			// Null until run has built the info text, which happens only when the XML has an info
			// element; setting it earlier is ignored.
			get { return infoText == null ? null : infoText._text; }
			set { if (infoText != null) infoText._text = value; }
		}
		
		/// <summary>
		/// Unlike the base, the gauge stays enabled whatever the value. Null counts as active when
		/// choosing between the normal icons and the ico_inactive names.
		/// </summary>
		public override bool? Active
		{
			get { return base.Active; }
			set {				
				base.Active = value;
				this.IsEnabled = true;
				bool isActive = value != null ? value == true : true;
				
				// override specific icons...
				if (scaleIcon != null) {				
					scaleIcon._icon = isActive ? data.ScaleData._icon : data.ScaleInactiveIcon;
				}
				
				if (indicator != null) {
					indicator._icon = isActive ? data.IndicatorData._icon : data.IndicatorInactiveIcon;
				} 
				
			}
		}
		
		/// <summary>
		/// Only the first call parses; later calls leave the stored defaults untouched.
		/// </summary>
		public static void LoadDesignData(XmlReader xml) 
		{
			if (defaultData == null) {
				defaultData = new Data(xml);
			}		
		}
		
		/// <summary>
		/// The as cast leaves data null for any other IData type.
		/// </summary>
		public override void SetData(IData data)
		{
			this.data = data as Data;			
		}
		
		/// <summary>
		/// Base wiring runs first, then the visuals are created in order. An exception part-way is
		/// logged and leaves the later fields null.
		/// </summary>
		public override void run(Action<System.Windows.Point> action)
		{
			base.run(action);
			
			try {
				
				// insert scale into root...
				scaleIcon = CMutableIconVector.create(data.ScaleData, this);
				
				// insert indicator into root...
				indicator = CMutableIconVector.create(data.IndicatorData, this);
				if (data.Configuration != null)
					indicator.AnimationDuration = data.Configuration.AnimationDuration;
				
				// insert value into root...
				valueText = CText.create(data.ValueData, this);
				
				// insert info into root (if exists)...
				if (data.InfoData != null) {
					infoText = CText.create(data.InfoData, this);
				}
				
			} catch (Exception ex) {
				CLog.logError(GetType().FullName, ex);
			}
			
		}
		
		/// <summary>
		/// Each child is cleared and dropped. base.clear sits in finally so it runs even when a
		/// child's clear throws.
		/// </summary>
		public override void clear()
		{
			try {
				
				if (scaleIcon != null) {
					scaleIcon.clear();
					scaleIcon = null;
				}
				
				if (indicator != null) {
					indicator.clear();
					indicator = null;
				}
				
				if (infoText != null) {
					this.infoText.clear();
					this.infoText = null;
				}
				
				if (valueText != null) {
					this.valueText.clear();
					this.valueText = null;
				}
				
			} catch(Exception ex) {
				CLog.logError(GetType().FullName, ex);
			} finally {
				base.clear();				
			}
		}
		
		/// <summary>
		/// double.Equals treats NaN as equal to itself, unlike ==, so a NaN reading returns before
		/// the text or the angle changes.
		/// </summary>
		public void Move(double value)
		{
			if (value.Equals(double.NaN)) {
				return;
			}
			
			try {
				
				// The text changes before the angle. A null DatumPattern makes Format throw, the
				// catch logs it, and the needle does not move.
				valueText._text = string.Format(DatumPattern, value);
				
				// Captured before Convert, which overwrites Degree.
				double oldDegree = instrument.Degree;
				
				double newDegree = instrument.Convert(value);
				
				if (oldDegree.Equals(double.NaN) || newDegree.Equals(double.NaN)) {
					return;
				}
				
				// With the default instrument, a needle at 324 (value 3) moving to value 5 gets
				// newDegree 0. That becomes 360, so the rotation is +36 instead of -324.
				newDegree = instrument.Calculate(oldDegree, newDegree);
				
				indicator.Rotate((float)oldDegree, (float)newDegree);
				
			}
			catch (Exception ex) {
				CLog.logError(GetType().FullName, ex);
			}
		}
		
		/// <summary>
		/// Needs run first, since both icons are null before it.
		/// </summary>
		public void Scale(float scale)
		{		
			scaleIcon.Scale(scale);
			indicator.Scale(scale);
		}
		
		public sealed class Configuration
		{
			private float minDegree;
			private float maxDegree;
			private int minValue;
			private int maxValue;
			private int animationDuration;
			
			public Configuration(XmlReader xml) 
			{
				LoadData(xml);			
			}
			
			public Configuration(float minDegree, float maxDegree, int minValue, int maxValue, int animationDuration)
			{
				this.minDegree = minDegree;
				this.maxDegree = maxDegree;
				this.minValue = minValue;
				this.maxValue = maxValue;
				this.animationDuration = animationDuration;
			}
			
			public float MinDegree { get { return minDegree; } }
			public float MaxDegree { get { return maxDegree; } }
			public int MinValue { get { return minValue; } }
			public int MaxValue { get { return maxValue; } }
			public int AnimationDuration { get { return animationDuration; } }
			
			/// <summary>
			/// The fallbacks 270, 90, 0, 100 and 250 apply per attribute when it is missing or
			/// unparsable. They apply only if the element has some attribute; with none, every
			/// field stays 0.
			/// </summary>
			private void LoadData(XmlReader xml) 
			{
				xml.MoveToContent();
				if (xml.HasAttributes) {
			
					if (!float.TryParse(xml.GetAttribute("minDegree"), out minDegree)) {
						minDegree = 270f;
					}
					 
					if (!float.TryParse(xml.GetAttribute("maxDegree"), out maxDegree)) {
						maxDegree = 90f;
					}
				
					if (!int.TryParse(xml.GetAttribute("minValue"), out minValue)) {						
						minValue = 0;
					}
					 
					if (!int.TryParse(xml.GetAttribute("maxValue"), out maxValue)) {						
						maxValue = 100;
					}
				
					if (!int.TryParse(xml.GetAttribute("animationDuration"), out animationDuration)) {
						animationDuration = 250;
					}
				}
			}
		}
		
		public sealed class Data : CBaseClickArea.Data 
		{
			public Data(XmlReader xml) : base(xml) {  }
			
			public Configuration Configuration { get; internal set; }
			public CIconVectorData ScaleData { get; private set; }
			public string ScaleInactiveIcon { get; private set; }
			public CIconVectorData IndicatorData { get; private set; }
			public string IndicatorInactiveIcon { get; private set; }
			public CTextData InfoData { get; private set; }
			public CTextData ValueData { get; private set; }
			
			/// <summary>
			/// Reads child elements until the reader ends. The configuration element is read
			/// through a subtree reader whose disposal leaves the outer reader on that element's
			/// end, so its inner nodes are not matched again here.
			/// </summary>
			protected override void LoadDataAdditions(XmlReader xml)
			{
				while (xml.Read()) {
								
					switch (xml.NodeType) {
					case XmlNodeType.Element:
						switch (xml.Name) {
						case "configuration":
							using (XmlReader subxml = xml.ReadSubtree()) {
								Configuration = new Configuration(subxml);
								continue;
							}
							
						case "scale":
							// The inactive icon name is read from the same element before
							// CIconVectorData takes the reader.
							ScaleInactiveIcon = xml.GetAttribute("ico_inactive");
							ScaleData = new CIconVectorData(xml);
							break;
						
						case "indicator":
							IndicatorInactiveIcon = xml.GetAttribute("ico_inactive");
							IndicatorData = new CIconVectorData(xml);
							break;
						
						case "info":
							InfoData = new CTextData(xml);
							break;

						case "value":
							ValueData = new CTextData(xml);
							break;
						}
						break;								
					}
				}
			}
		}
		
		/// <summary>
		/// Maps values from minValue to maxValue linearly onto an arc that starts at minDegree,
		/// passes 360 and ends at maxDegree.
		/// </summary>
		public sealed class Instrument
		{
			public Instrument() : this(270, 90, 0, 10) { }
			
			public Instrument(double minDegree, double maxDegree, int minValue, int maxValue) 
			{
				// Initialize must run first, because Calibrate divides the range it sets.
				Initialize(minDegree, maxDegree);
				Calibrate(minValue, maxValue);
			}
			
			private double value;
			private double degree;
			
			private double minDegree;
			private double maxDegree;
			
			/// <summary>
			/// Arc width in degrees, 360 - minDegree + maxDegree; for example, 180 for 270 to 90.
			/// </summary>
			private double range;
			
			private double offset;
			private double step;
			
			private int steps;			
			private bool signed;
			
			
			public double Value { get { return value; } }
			public double Degree { get { return degree; } }
			public double Range { get { return range; } }

			public int Steps { get { return steps; } }
			public double Step { get { return step; } }
			
			/// <summary>
			/// offset shifts minValue to 0, and step is degrees per unit. For 0 to 10 over 180
			/// degrees, steps is 10 and step is 18; for -10 to 10, offset is 10 and steps is 20.
			/// </summary>
			public void Calibrate(int  minValue, int maxValue)
			{
				// calculate zero offset
				offset = minValue * -1;
				
				// calculate value range
				signed = !(minValue >= 0);
				steps = (minValue * -1) + maxValue;
				
				step = range / steps;
			}
			
			/**
			 * Value 2 Scale Conversion...
			 * 
			**/
			public double Convert(double value)
			{
				// backup value...
				this.value = value;
				
				// NaN puts the angle at minDegree. Otherwise the shifted value is clamped to
				// 0..steps and results of 360 or more wrap down. With the defaults, 5 gives 270 +
				// 90 = 360, stored as 0, and 12 clamps to 10, giving 450, stored as 90.
				if (this.value.Equals(double.NaN)) {
					degree = minDegree;
				}
				else {
					// add offset...
					value += offset;
					
					if (value < 0) {
						value = 0;					
					} else if (value > steps) {
						value = steps;
					}
				
					double d = minDegree + (value * step);
					degree = d >= 360d ? d - 360d : d;
				}
				
				return degree;
			}

			/// <summary>
			/// From the low side of the arc (at or past minDegree) to the high side (at or below
			/// maxDegree), 360 is added; the reverse subtracts 360; otherwise the target is
			/// unchanged. For example, old 0 and new 324 give -36.
			/// </summary>
			public double Calculate(double oldDegree, double newDegree)
			{
				return oldDegree >= minDegree && newDegree <= maxDegree ? newDegree + 360d :
				oldDegree < minDegree && newDegree > maxDegree ? newDegree - 360d : 
				newDegree;
			}
				
			private void Initialize(double minDegree, double maxDegree)
			{
				this.minDegree = minDegree;
				this.maxDegree = maxDegree;
				// Starts at minDegree so the first Move rotates from the start of the dial.
				degree = this.minDegree;
				range = 360d - this.minDegree + this.maxDegree;
			}
		}
	}
}
