/*
 * Clickable area built on CBaseArea. run stores the action, builds a hidden overlay icon and
 * attaches mouse handlers; clear undoes all three. A left press shows the overlay; leaving hides
 * it and cancels the press. A release after a press inside hides the overlay and calls the action
 * with the pointer position relative to the area. The overlay follows Active as the background
 * does, using its own active and inactive names.
 */
using System;
using System.Windows.Input;
using System.Xml;

using dalnetix.Data;

namespace dalnetix.UI.Panel
{
	public class CBaseClickArea : CBaseArea
	{
		/// <summary>
		/// Shared by all instances. SetAdditionalDataAttributes reads it whenever an area's XML has
		/// no ico_overlay, so LoadDesignData must run before such areas get their data.
		/// </summary>
		private static Data defaultData;
		
		private Data data;
		private CIconVector overlayIcon;		
		private Action<System.Windows.Point> action;						
		/// <summary>
		/// Set by a left press inside and cleared by a release or by leaving; only a release while
		/// it is set fires the action.
		/// </summary>
		private bool isDown;
		
		public CBaseClickArea() : base() {  }
		
		public CBaseClickArea(Data data) : base(data)
		{
			this.data = data;
			SetAdditionalDataAttributes();
		}
		
		public override bool? Active
		{
			get { return base.Active; }
			set {
				// Base goes first, so the background icon and IsEnabled are set before the
				// overlay; the base's early returns do not skip this code.
				base.Active = value;
				
				// override specific icons...
				if (overlayIcon != null) {
					
					if (value == null) {
						overlayIcon._icon = data.OverlayIconName;
						return;
					}
					
					if (value == true) {
						overlayIcon._icon = !string.IsNullOrEmpty(data.ActiveOverlayIconName) ? data.ActiveOverlayIconName : data.OverlayIconName;
						return;
					}
			
					overlayIcon._icon = !string.IsNullOrEmpty(data.InactiveOverlayIconName) ? data.InactiveOverlayIconName : data.OverlayIconName;
				}
				
			}
		}
		
		protected CIconVector OverlayIcon { get { return overlayIcon; } }
		
		public static void LoadDesignData(XmlReader xml) 
		{
			if (defaultData == null) {
				defaultData = new Data(xml);
			}		
		}
		
		public override void SetData (IData data) 
		{
			base.SetData(data);
			this.data = data as Data;
			SetAdditionalDataAttributes();			
		}
		
		public virtual void run(Action<System.Windows.Point> action)
		{
			base.run();
			
			try {
				
				this.action = action;
				
				// build up overlay icon			
				if (!string.IsNullOrEmpty(data.OverlayIconName)) {
					// Sized to the area and hidden until a press.
					overlayIcon = CIconVector.create(data.OverlayIconName, data.Width, data.Height, BackgroundIcon);
					overlayIcon.Visibility = System.Windows.Visibility.Hidden;
				}
				
				// Without an action the area is disabled and takes no clicks.
				this.IsEnabled = this.action != null;
				
				// clear removes these handlers, so calling run twice without clear would attach
				// each one twice.
				MouseLeftButtonDown += OnMouseLeftButtonDown;
				MouseLeftButtonUp += OnMouseLeftButtonUp;
				MouseLeave += OnMouseLeave;
								
			} catch(Exception ex) {
				CLog.logError(GetType().FullName, ex);
			}
			
		}
		
		public override void clear()
		{
			try {
				
				if (overlayIcon != null) {
					overlayIcon.clear();
					overlayIcon = null;
				}
				
                MouseLeftButtonDown -= OnMouseLeftButtonDown;
                MouseLeftButtonUp -= OnMouseLeftButtonUp;
                MouseLeave -= OnMouseLeave;
                action = null;
				
			} catch(Exception ex) {
				CLog.logError(GetType().FullName, ex);
			} finally {
				base.clear();				
			}
		}
		
		public override void Size (int width, int height)
		{
			base.Size(width, height);			
			
			if (overlayIcon == null)
				return;
			// Both the stored size fields and the element size are updated so they agree.
			overlayIcon._width = width;
			overlayIcon._height = height;
			
			overlayIcon.Width = width;
			overlayIcon.Height = height;
			
		}
		
		protected void SetAdditionalDataAttributes() 
		{
			base.SetAdditionalDataAttributes();
			// Missing overlay names are filled from the shared design defaults.
			if (string.IsNullOrEmpty(data.OverlayIconName)) {
				data.OverlayIconName = defaultData.OverlayIconName;
			}
		
		}
		
		private void OnMouseLeftButtonDown(object sender, MouseEventArgs args)
		{						
			try {
				

				isDown = true;			
				
				if (overlayIcon != null && overlayIcon.IsEnabled == true ) {
					overlayIcon.Visibility = System.Windows.Visibility.Visible;
				}
								
			} catch (Exception ex) {
				CLog.logError(GetType().FullName, ex);
			}
			
		}
		
		private void OnMouseLeave (object sender, EventArgs args) 
		{
			try {
				

				// Leaving while pressed cancels the press, so a later release back inside does not
				// fire.
				if (isDown) {
					isDown = false;
					
					if (overlayIcon != null && overlayIcon.IsEnabled == true ) {
						overlayIcon.Visibility = System.Windows.Visibility.Hidden;
					}
				}
				
			} catch (Exception ex) {
				CLog.logError(GetType().FullName, ex);
			}
		}
		
		private void OnMouseLeftButtonUp(object sender, MouseEventArgs args)
		{
			try {
				
				if (isDown) {
					isDown = false;
					
					if (overlayIcon != null && overlayIcon.IsEnabled == true ) {
						overlayIcon.Visibility = System.Windows.Visibility.Hidden;
					}
					
					// IsEnabled is checked again because Active may have set it to false after
					// run.
					if (IsEnabled && action != null) {
						action(args.GetPosition(this));
					}
				}
								
			} catch (Exception ex) {
				CLog.logError(GetType().FullName, ex);				
			}
		}
		
		public class Data : CBaseArea.Data 
		{
			public Data() {  }
			public Data(XmlReader xml) : base (xml) {  }
			
			public string OverlayIconName { get; internal set; }
			public string ActiveOverlayIconName { get; internal set; }
			public string InactiveOverlayIconName { get; internal set; }
			
			protected override void LoadAttributeAdditions(XmlReader xml)
			{
				// Base goes first so ico_active and ico_inactive are read as well.
				base.LoadAttributeAdditions(xml);
				
				OverlayIconName = xml.GetAttribute("ico_overlay");
				ActiveOverlayIconName = xml.GetAttribute("ico_overlay_active");
				InactiveOverlayIconName = xml.GetAttribute("ico_overlay_inactive");
			}
		}
	}
}
