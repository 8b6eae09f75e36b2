/*
 * A Canvas that draws a bar chart with a Y axis, X-axis labels and up to three layers of bar
 * icons. run places it on a parent canvas, and show builds the axes and bars from
 * BarChartDetailData and selects the last bar. SetBarValue and SetMaxValue store values and fill
 * each bar by clipping its top to a value-to-maximum percentage. Layer numbers below 2 use
 * myValues_1 and bars1; 2 and above use myValues_2 with bars0 and bars2. show must run before the
 * value, selection and maximum calls, because they use the arrays and the axis it creates.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace dalnetix.UI.Module.Chart
{
	class BarChartDetail : Canvas
	{
		/// <summary>
		/// Index into the layer-1 bars of the highlighted bar; show resets it to the last bar.
		/// </summary>
		internal int SelectedBar 
		{
			get { return mySelectedBar; }
		}
		/// <summary>
		/// -1 means no bar has been highlighted yet; SetSelectedBar reads it to put the previous
		/// bar back to its normal icon.
		/// </summary>
		int myLastSelectedBar = -1;
		#region private members
		private BarChartDetailData myData;
		
		//滑軸
		private ChartYAxis myAxisY;
		
		private Canvas myDisplay;
		
		/// <summary>
		/// bars0 is the background layer, bars1 the first value layer and bars2 the second; show
		/// sizes each from its layer's Count.
		/// </summary>
		private CIconVector[] bars0;
		private CIconVector[] bars1;
		private CIconVector[] bars2;
		private CText[] labels;
		
		/// <summary>
		/// Fresh icon data with only BarColor set; SetSelectedBar takes its normal and active icon
		/// names from these.
		/// </summary>
		private BarChart_BarIconData iconData1;
		private BarChart_BarIconData iconData2;
		
		private int mySelectedBar;
		
		private bool myNeed2YAxis;
		
		/// <summary>
		/// myValues_1 keeps the raw values for layers below 2 and myValues_2 for layer 2 and up, so
		/// SetMaxValue can rescale the bars later.
		/// </summary>
		private double[] myValues_1;
		private double[] myValues_2;
		private string[] myTimestamps;
		private string[] myTimestampsFull;
		
		/// <summary>
		/// Denominators for the fill percentage; a value of zero or less draws the bars empty.
		/// </summary>
		private double myMaxValue1;
		private double myMaxValue2;
		
		#endregion

		#region constructor

		internal BarChartDetail()
		{

		}
		
		#endregion
		
		#region public function

		/// <summary>
		/// 進行相關物件的配置
		/// </summary>
		internal void run(Canvas _canvas, int _left, int _top,bool _need2YAxis)
		{
			// Adds this chart to the given canvas and positions it there; the two-axis flag stored
			// here is what show uses to build the Y axis.
			myDisplay = _canvas;
			
			myDisplay.Children.Add(this);
			myNeed2YAxis = _need2YAxis;
			this.SetValue(Canvas.LeftProperty, (double)_left);
			this.SetValue(Canvas.TopProperty, (double)_top);
		}

		/// <summary>
		/// 依照資料顯示對應的內容
		/// </summary>
		internal void show(int _layer,BarChartDetailData _data, BAR_COLOR _color, ChartYAxisData _yAxisData, bool _need2YAxis)
		{
			// Every array is reallocated on each call, so values set before show are lost.
			myData = _data;
			
			bars0 = new CIconVector[myData.myBarLayer0_Data.Count];
			bars1 = new CIconVector[myData.myBarLayer1_Data.Count];
			bars2 = new CIconVector[myData.myBarLayer2_Data.Count];
			labels = new CText[myData.myChartAxisXData.Count];
			myValues_1 = new double[myData.myBarLayer1_Data.Count];
			myValues_2 = new double[myData.myBarLayer2_Data.Count];
			myTimestamps = new string[myData.myBarLayer1_Data.Count];
			myTimestampsFull = new string[myData.myBarLayer1_Data.Count];
			// Selects the newest bar by default, e.g. 12 bars gives index 11; with no bars this is
			// -1 and SetSelectedBar ignores it.
			mySelectedBar = myData.myBarLayer1_Data.Count - 1;
			
			int space = 0;
			
			myData.myBarLayer0_Data.icon_Data.BarColor = _color;
			myData.myBarLayer1_Data.icon_Data.BarColor = _color;
			myData.myBarLayer2_Data.icon_Data.BarColor = _color;
			iconData1 = new BarChart_BarIconData();
			iconData1.BarColor = _color;
			iconData2 = new BarChart_BarIconData();
			iconData2.BarColor = _color;

			
			//產生 ChartAxisY
			if(_yAxisData != null ){
				
				myAxisY = new ChartYAxis(_yAxisData, myNeed2YAxis);
				myAxisY.run(this);
				
			}
			
			//建立 ChartAxisX
			if(myData.myChartAxisXData.LabelData != null) 
			{			
				// Labels go on every (Ignore+1)th slot, counting back from the last, so the last
				// slot always has one; with Count 7 and Ignore 2, labels go at 6, 3 and 0.
				int count = 0;
				// Spacing is narrower or wider when two Y axes share the width, so Space2 replaces
				// Space1.
				space = myData.myChartAxisXData.Space1;
				if (_need2YAxis) {
					space = myData.myChartAxisXData.Space2;
				}
				for (int i = myData.myChartAxisXData.Count-1; i >= 0; i--) { 
					if (count == 0)
					{
						labels[i] = new CText(myData.myChartAxisXData.LabelData);
						// Each label is shifted right of the template position by space times its
						// index, e.g. space 20 and index 3 give +60.
						labels[i]._left += space * i;
						labels[i].run(this);
						count = myData.myChartAxisXData.Ignore + 1;
					}
					count --;
				}
			}
			
			//建立上方背景
			if(_layer >= 2 && _data.myBarLayer0_Data.bar_Data != null) 
			{
				space = myData.myBarLayer0_Data.Space1;
				if (_need2YAxis) {
					space = myData.myBarLayer0_Data.Space2;
				}
				for (int i = 0; i < myData.myBarLayer0_Data.Count; i++) { 
					bars0[i] = new CIconVector(myData.myBarLayer0_Data.bar_Data);
					bars0[i]._icon = myData.myBarLayer0_Data.icon_Data.icon_neutral;
					bars0[i]._left += space * i;
					bars0[i].run(this);
					// Clipping by the full height hides the bar, so it starts empty until SetBar
					// gives it a percentage.
					bars0[i]._clipTop = (int)bars0[i].Height;
				}
			}
			
			//建立 ChartDetailBar (layer 0)
			if(_data.myBarLayer1_Data.bar_Data != null) 
			{
				space = myData.myBarLayer1_Data.Space1;
				if (_need2YAxis) {
					space = myData.myBarLayer1_Data.Space2;
				}
				for (int i = 0; i < myData.myBarLayer1_Data.Count; i++) { 
					bars1[i] = new CIconVector(myData.myBarLayer1_Data.bar_Data);
					// The single-layer layout uses the plain icon; the layered layouts use the
					// layer-1 icon.
					if (_layer == 0)
					{
						bars1[i]._icon = myData.myBarLayer1_Data.icon_Data.icon;
					}
					else
					{
						bars1[i]._icon = myData.myBarLayer1_Data.icon_Data.icon_layer1;
					}
					bars1[i]._left += space * i;
					bars1[i].run(this);
					bars1[i]._clipTop = (int)bars1[i].Height;
				}
			}
			
			//建立 ChartDetailBar (layer 1)
			if(_layer >= 2) 
			{
				space = myData.myBarLayer2_Data.Space1;
				if (_need2YAxis) {
					space = myData.myBarLayer2_Data.Space2;
				}
				
				if(_data.myBarLayer2_Data.bar_Data != null) 
				{
					for (int i = 0; i < myData.myBarLayer2_Data.Count; i++) { 
						bars2[i] = new CIconVector(myData.myBarLayer2_Data.bar_Data);
						bars2[i]._icon = myData.myBarLayer1_Data.icon_Data.icon_layer2;
						bars2[i]._left += space * i;
						bars2[i].run(this);
						bars2[i]._clipTop = (int)bars2[i].Height;
					}
					
				}
			}
			
			// Marks the default last bar with its active icon.
			SetSelectedBar(_layer,mySelectedBar);
		}
		
		/// <summary>
		/// 將顯示卸下
		/// </summary>
		internal void clear()
		{
			// Clears the axis, then each bar and label. The loops take their counts from myData,
			// and setting myData to null makes a second call skip them.
			if (myAxisY != null) {
				myAxisY.clear();
				myAxisY = null;
			}

			if(myData != null) 
			{
				for (int i = 0; i < myData.myBarLayer0_Data.Count; i++) { 
					if (bars0[i] != null)
					{
						bars0[i].clear();
						bars0[i] = null;
					}
				}
				for (int i = 0; i < myData.myBarLayer1_Data.Count; i++) { 
					if (bars1[i] != null)
					{
						bars1[i].clear();
						bars1[i] = null;
					}
				}
				for (int i = 0; i < myData.myBarLayer2_Data.Count; i++) { 
					if (bars2[i] != null)
					{
						bars2[i].clear();
						bars2[i] = null;
					}
				}
				for (int i = 0; i < myData.myChartAxisXData.Count; i++) { 
					if (labels[i] != null)
					{
						labels[i].clear();
						labels[i] = null;
					}
				}
				
				
				myData = null;
			}
		}
		
		/// <summary>
		/// An out-of-range value leaves the selection unchanged. It restores the previous bar's
		/// normal icon and sets the active icon on the new one, doing the same in bars2 for layer 2
		/// and up. It returns true only when the selection is neither the first nor the last bar;
		/// with 5 bars that means indexes 1 to 3.
		/// </summary>
		internal bool SetSelectedBar(int _layer,int value)
		{
			if( value >=0 && value < myData.myBarLayer1_Data.Count ) {
				mySelectedBar=value;
				
				string icon = iconData1.icon_layer1;
				string icon_active = iconData1.icon_layer1_active;
				if (_layer == 0)
				{
					icon = iconData1.icon;
					icon_active = iconData1.icon_active;
				}
				
				//取消上次的 icon
				if(myLastSelectedBar >=0 && myLastSelectedBar < myData.myBarLayer1_Data.Count) 
				{
					bars1[myLastSelectedBar]._icon = icon;
				}
				
				//設定本次的 icon
				bars1[value]._icon = icon_active;
				
				if(_layer >= 2) 
				{
					//取消上次的 icon
					if(myLastSelectedBar >=0 && myLastSelectedBar < myData.myBarLayer2_Data.Count) 
					{
						bars2[myLastSelectedBar]._icon = iconData2.icon_layer2;
					}
					
					//設定本次的 icon
					bars2[value]._icon = iconData2.icon_layer2_active;
					
				}
				myLastSelectedBar = value;
			}
			return mySelectedBar > 0 && mySelectedBar < myData.myBarLayer1_Data.Count-1; 
		}
		
		
		/// <summary>
		/// Clamps the percentage to 0–100 and clips (100−p)% of FullHeight off the top; FullHeight
		/// 200 at 25% gives a clip of 150. When the clip would hide the whole bar, it becomes
		/// Height−3 so a sliver stays visible. Layer 2 and up sets bars0 and bars2 to the same
		/// percentage.
		/// </summary>
		private void SetBar(int _layer, int _no, double _percent) 
		{
			if(_percent > 100) 
			{
				_percent = 100;
			}
			if(_percent < 0) 
			{
				_percent = 0;
			}
			if(_layer < 2){ 
				if(myData !=null && _no < myData.myBarLayer1_Data.Count && _no >=0) 
				{
					if(bars1[_no] != null) 
					{
						bars1[_no]._clipTop = (int)((100-_percent)*myData.myBarLayer1_Data.FullHeight/100);
						if(bars1[_no]._clipTop >= bars1[_no].Height) 
						{
							bars1[_no]._clipTop = (int)(bars1[_no].Height -3); 
						}
					}
				}
			}
			else { 
				if(myData !=null && _no < myData.myBarLayer0_Data.Count && _no >=0) 
				{
					if(bars0[_no] != null) 
					{
						bars0[_no]._clipTop = (int)((100-_percent)*myData.myBarLayer0_Data.FullHeight/100);
						if(bars0[_no]._clipTop >= bars0[_no].Height) 
						{
							bars0[_no]._clipTop = (int)(bars0[_no].Height -3); 
						}
					}
				}
				if(myData !=null && _no < myData.myBarLayer2_Data.Count && _no >=0) 
				{
					if(bars2[_no] != null) 
					{
						bars2[_no]._clipTop = (int)((100-_percent)*myData.myBarLayer2_Data.FullHeight/100);
						if(bars2[_no]._clipTop >= bars2[_no].Height) 
						{
							bars2[_no]._clipTop = (int)(bars2[_no].Height -3);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Stores the value only when both value arrays are non-empty, then fills the bar at
		/// value×100/max; value 30 with max 120 gives 25%. An index out of range throws, and the
		/// exception is logged.
		/// </summary>
		internal void SetBarValue(int _layer,int _no, double  _value) 
		{
			try 
			{
				if(myValues_1!=null && myValues_1.Length > 0 && myValues_2!=null && myValues_2.Length > 0) 
				{

					if(_layer < 2) {
						myValues_1[_no] = _value;
					} else {
						myValues_2[_no] = _value;
					}
					if((_layer < 2 ? myMaxValue1 : myMaxValue2) > 0) 
					{
						if(_layer < 2) {
							SetBar(_layer,_no, (_value * 100/myMaxValue1));
						} else {
							SetBar(_layer,_no, (_value * 100/myMaxValue2));
						}
					}
					else {
						SetBar(_layer,_no, 0);
					}
				}
			}
			catch (Exception e)
			{
				CLog.logError(this.GetType().FullName, e);
			}
		}
		
		/// <summary>
		/// Keeps the short text for the label and the full text for GetSelectedTimestamp; slots
		/// without a drawn label still store both.
		/// </summary>
		internal void SetAxis(int _no,string _text, string _fulltext) 
		{
			if(myData !=null && _no < myData.myChartAxisXData.Count && _no >=0 ) 
			{
				try {
					myTimestamps[_no] = _text;
					myTimestampsFull[_no] = _fulltext;
				} 
				catch (Exception e) 
				{
					CLog.logError(this.GetType().FullName, e);
				}

				if(labels[_no]!=null) 
				{
					labels[_no]._text = _text;
				}
			}
			
		}
		
		/// <summary>
		/// With one axis both maxima take _val1, so the two layers share a scale. Every stored
		/// value is then rescaled and the axis max labels are written with no decimals, e.g. 123.6
		/// shows as "124".
		/// </summary>
		internal void SetMaxValue(bool _has2Axis,double _val1, double _val2) 
		{
			myMaxValue1 = _val1;
			myMaxValue2 = _val1;
			if (_has2Axis) {
				myMaxValue1 = _val1;
				myMaxValue2 = _val2;
			}

			for(int i=0;i<myValues_1.Length;i++)
			{
				if(myMaxValue1 > 0) 
				{
					SetBar(1, i, myValues_1[i] * 100 / myMaxValue1);
				}
				else {
					SetBar(1, i, 0);
				}

			}
			for(int i=0;i<myValues_2.Length;i++)
			{
				if(myMaxValue2 > 0) 
				{
					SetBar(2, i, myValues_2[i] * 100 / myMaxValue2);
				}
				else {
					SetBar(2, i, 0);
				}

			}
			if (_has2Axis) {
				myAxisY.lblMaxValue1._text = myMaxValue2.ToString("0");
				myAxisY.lblMaxValue2._text = myMaxValue1.ToString("0");
			} else {
				myAxisY.lblMaxValue1._text = myMaxValue1.ToString("0");
			}
		}
		
		/// <summary>
		/// Each maximum starts at 0, so empty or all-negative values leave it 0 and the bars are
		/// drawn empty. With one axis the larger of the two is used; a max of 80 in one layer and
		/// 95 in the other gives 95.
		/// </summary>
		internal void SetMaxValue(bool _has2Axis)
		{
			double value1 = 0;
			double value2 = 0;

			for (int i=0; i<myValues_1.Length; ++i) {
				if (myValues_1[i] > value1) value1 = myValues_1[i];
			}
			for (int i=0; i<myValues_2.Length; ++i) {
				if (myValues_2[i] > value2) value2 = myValues_2[i];
			}

			if (_has2Axis) {
				SetMaxValue(_has2Axis, value1, value2);
			} else {
				double value = value1;
				if (value2 > value) value = value2;
				SetMaxValue(_has2Axis, value, 0);
			}
		}
		
		/// <summary>
		/// Reads the stored raw value of the selected bar, not its drawn percentage.
		/// </summary>
		internal double GetSelectedValue(int _layer)
		{
			if (_layer < 2) {
				return myValues_1[mySelectedBar];
			} else {
				return myValues_2[mySelectedBar];
			}
		}
		/// <summary>
		/// Returns the full timestamp text given to SetAxis for the selected bar.
		/// </summary>
		internal string GetSelectedTimestamp()
		{
			return myTimestampsFull[mySelectedBar];
		}
		
		#endregion
	}
}
