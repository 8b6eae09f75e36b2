/*
 * Panel area with a tri-state Active: null, true and false choose the default, active or inactive
 * background icon named in XML, and also set IsEnabled. An empty variant name falls back to the
 * default icon.
 */
using System.Xml;

using dalnetix.Data;

namespace dalnetix.UI.Panel
{
	public class CBaseArea : CArea
	{
		private Data data;				
		private bool? active;
		
		public CBaseArea() : base() {  }
		public CBaseArea(Data data) : base(data) { this.data = data; }
		
		public virtual bool? Active 
		{
			get { return this.active; }
			set {
				
				this.active = value;
				// Only false disables; null and true both enable.
				IsEnabled = value != null ? value == true : true;
				
				// override specific icons...
				if (BackgroundIcon != null) {
					
					if (value == null) {
						BackgroundIcon._icon = data.IconName;
						return;
					}
					
					if (value == true) {
						BackgroundIcon._icon = !string.IsNullOrEmpty(data.ActiveIconName) ? data.ActiveIconName : data.IconName;
						return;
					}			
						
					BackgroundIcon._icon = !string.IsNullOrEmpty(data.InactiveIconName) ? data.InactiveIconName : data.IconName;
					
				}
				
			}
		}
		
		public override void SetData(IData data) 
		{
			base.SetData(data);
			this.data = data as Data;
		}
		
		public class Data : CArea.Data 
		{
			public Data() {  }
			public Data(XmlReader xml) : base (xml) {  }
			
			public string ActiveIconName { get; internal set; }
			public string InactiveIconName { get; internal set; }
								
			protected override void LoadAttributeAdditions(XmlReader xml)
			{
				// A missing attribute gives null, which Active treats as no variant.
				ActiveIconName = xml.GetAttribute("ico_active");
				InactiveIconName = xml.GetAttribute("ico_inactive");
			}
		}

	}
}
