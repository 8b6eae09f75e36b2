/*
 * Drives a single shared on-screen keyboard. loadDesign reads geometry and click-area definitions,
 * and addKeyboardLayout loads up to two layouts of four key-text pages each. run builds the canvas
 * and click areas, so loadDesign should come first. show needs the display canvas that run stores.
 * Presses from click areas (onKeyUp) or the physical keyboard toggle the caps lock, shift,
 * second-language and special-character flags. Each toggle calls setLayoutPage, which relabels
 * every click area from the chosen page, while character keys send their text to the focused
 * IAlphaField.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

using System.Xml;

namespace dalnetix {
	/// <summary>
	/// Holds four pages at indexes 0–3. XML page ids 1–4 map to index id-1, other ids are skipped,
	/// and pages never loaded stay null.
	/// </summary>
	internal class CTastaturLayout {
		internal CTastaturLayout() {
		}
		
		internal void load(XmlReader xml) {
			try {
				if(!xml.IsEmptyElement) {
					string nName = xml.Name;
					while( xml.Read() ) {
						if((xml.NodeType == XmlNodeType.EndElement) &&(xml.Name == nName))
							break;
						if(xml.NodeType == XmlNodeType.Element) {
							switch(xml.Name) {
								case "page" :
									// A missing or non-numeric id throws; the catch below logs it
									// and loading stops, keeping the pages read so far.
									int id = int.Parse(xml.GetAttribute("id"));
									if(id >= 1 && id <= 4) {
										CTastaturLayoutPage page = new CTastaturLayoutPage();
										page.load(xml);
										aPages[id-1] = page;
									}
									break;
							}
						}
					}
				}
			}
			catch(Exception e) {
				CLog.logError(this.GetType().FullName, e);
			}
		}
		
		/// <summary>
		/// Takes a zero-based index, unlike the one-based XML ids; anything outside 0–3 gives null.
		/// </summary>
		internal CTastaturLayoutPage getPage(int page) {
			if(page >= 0 && page <= 3)
				return aPages[page];
			else
				return null;
		}
		
		private CTastaturLayoutPage[] aPages = new CTastaturLayoutPage[4];
	}

	public class CTastatur : Canvas, IPopupBase {
		private static CTastatur myItem;
		
		private CTastatur() {
			clickListData = new List<CPopupClickAreaData>();
			clickList = new List<CPopupClickArea>();
			clickDict = new Dictionary<int,CPopupClickArea>();
			
			this.Visibility = Visibility.Collapsed;
		}
		
		/// <summary>
		/// Created on first access and shared from then on.
		/// </summary>
		public static CTastatur _item {
			get {
				if(myItem == null)
					myItem = new CTastatur();

				return myItem;
			}
		}

		/// <summary>
		/// Index 0 is the normal layout and index 1 the one used while isSecondLanguage is set.
		/// </summary>
		private CTastaturLayout[] myLayout = new CTastaturLayout[2];
		private string myBgIcon = string.Empty;
		
		/// <summary>
		/// The setter clears the focus flag on the old field before setting it on the new one, so
		/// at most one field shows focus; null is allowed.
		/// </summary>
		public IAlphaField _focus {
			get { return myFocus; }
			set {
				if(myFocus != null)
					myFocus._focus = false;
					
				myFocus = value;

				if(myFocus != null)
					myFocus._focus = true;
			}
		}
		
		public void addKeyboardLayout(int type, XmlReader xml) {
			// type must be 0 or 1; anything else throws IndexOutOfRangeException, which is not
			// caught here. Calling again for the same type replaces the layout.
			myLayout[type] = new CTastaturLayout();
			myLayout[type].load(xml);
		}

		public void run(Canvas displayCanvas, int baseWidth, int baseHeight) {
			try {
				this.displayCanvas = displayCanvas;
			
				this.Width = baseWidth;
				this.Height = baseHeight;
				this.SetValue(Canvas.TopProperty, (double)0);
				this.SetValue(Canvas.LeftProperty, (double)0);
				// Fully transparent brush (alpha 0) across the whole base area.
				this.Background = new SolidColorBrush(Color.FromArgb(0,0,0,0));
				
				baseCanvas = new Canvas();
				// Uses the geometry from loadDesign; without it width and height stay 0.
				baseCanvas.Width = myWidth;
				baseCanvas.Height = myHeight;
				baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
				baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);
				baseCanvas.Background = this.Background;
				
				bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);

				this.Children.Add(baseCanvas);
				
				this.MouseLeftButtonDown += this_MouseLeftButtonDown;
				this.MouseLeftButtonUp += this_MouseLeftButtonUp;
				this.MouseLeave += this_MouseLeave;
				
				// Must be focusable so that Keyboard.Focus in show can send key events here.
				baseCanvas.Focusable = true;
				baseCanvas.KeyUp += OnKeyUp;
				baseCanvas.KeyDown += OnKeyDown;
				baseCanvas.TextInput += OnTextInput;
			
				CPopupClickArea item;
				// clickDict is keyed by the area's key id. With duplicate ids both areas stay in
				// clickList and on screen, but only the last one is in the dictionary and gets
				// relabelled.
				foreach(CPopupClickAreaData data in clickListData) {
					item = new CPopupClickArea(this, data);
					clickList.Add(item);
					clickDict[item._key] = item;
					item.run(baseCanvas);
					
					// These two are kept so that their secondary state can mirror the caps and
					// shift flags.
					switch(item._key) {
						case keyCapsLock :
							capsArea = item;
							break;
						case keyShift :
							shiftArea = item;
							break;
					}
				}
				
				CAlphaPopupError._item.run(this.displayCanvas, baseWidth, baseHeight);
			}
			catch(Exception e) {
				CLog.logError(this.GetType().FullName, e);
			}
		}
		
		/// <summary>
		/// All four flags are reset, so each showing starts on page 0 of the normal layout. If run
		/// never set displayCanvas, only the foreground notice happens.
		/// </summary>
		public void show() {
			try {
				CQuadEnvironment._item.forgroundChanged(false);

				if(displayCanvas != null) {
					displayCanvas.Children.Add(this);
					
					isCapsLock = false;
					isSpecialCharacter = false;
					isSecondLanguage = false;
					isShift = false;
					
					if(capsArea != null)
						capsArea._secState = isCapsLock;
						
					if(shiftArea != null)
						shiftArea._secState = isShift;
						
					setLayoutPage();
					
					this.Visibility = Visibility.Visible;
					
					// Gives keyboard focus to baseCanvas so that physical keys reach OnKeyDown,
					// OnKeyUp and OnTextInput.
					Keyboard.Focus(baseCanvas);
				}
			}
			catch(Exception e) {
				CLog.logError(this.GetType().FullName, e);
			}
		}
		
		public void hide() {
			try {
				this.Visibility = Visibility.Hidden;
				// Removes the keyboard only when it is a child, so hide can be called when it is
				// not shown.
				if(displayCanvas != null && displayCanvas.Children.Contains(this))
					displayCanvas.Children.Remove(this);
					
				CQuadEnvironment._item.forgroundChanged(true);
			}
			catch(Exception e) {
				CLog.logError(this.GetType().FullName, e);
			}
		}
		
		private int myVerticalOffset;
		
		public void loadDesign(XmlReader xml, int offset) {
			// The offset is added to top only. It stays in the field, so later one-argument calls
			// reuse it.
			myVerticalOffset = offset;
			loadDesign(xml);
		}
		
		public void loadDesign(XmlReader xml) {
			try {
				if(!xml.IsEmptyElement) {
					// A missing or non-numeric top, left, width or height throws. The error is
					// logged, and no click elements are read.
					myTop = int.Parse(xml.GetAttribute("top")) + myVerticalOffset;
					myLeft = int.Parse(xml.GetAttribute("left"));
					myWidth = int.Parse(xml.GetAttribute("width"));
					myHeight = int.Parse(xml.GetAttribute("height"));
					myBgIcon = xml.GetAttribute("ico");

					string nName = xml.Name;
					while( xml.Read() ) {
						if((xml.NodeType == XmlNodeType.EndElement) &&(xml.Name == nName))
							break;
						if(xml.NodeType == XmlNodeType.Element) {
							switch(xml.Name) {
								case "click" :
									CPopupClickAreaData click = new CPopupClickAreaData(xml);
									clickListData.Add(click);
									break;
							}
						}
					}
				}
			}
			catch(Exception e) {
				CLog.logError(this.GetType().FullName, e);
			}
		}
		
		private bool isCapsLock;
		private bool isSpecialCharacter;
		private bool isSecondLanguage;
		private bool isShift;
		
		public void onKeyDown(int id, bool isPrimary) {
		}
		
		/// <summary>
		/// Ids 901–909 are control keys, and any other id is a character key looked up on the
		/// current page. Shift lasts for one character. With shift on and caps off, page 1 is
		/// active, so a key labelled "A" sends "A". Shift then clears and page 0 returns.
		/// </summary>
		public void onKeyUp(int id, bool isPrimary) {
			switch(id) {
				case keyCapsLock :
					isCapsLock = !isCapsLock;
					setLayoutPage();
					if(capsArea != null)
						capsArea._secState = isCapsLock;
					break;
				case keyToggleLanguage :
					isSecondLanguage = !isSecondLanguage;
					setLayoutPage();
					break;
				case keyToggleSpecial :
					isSpecialCharacter = !isSpecialCharacter;
					setLayoutPage();
					break;
				case keyShift :
					isShift = !isShift;
					setLayoutPage();
					if(shiftArea != null)
						shiftArea._secState = isShift;
					break;
				case keyTabLeft :
				case keyTabRight :
					if(myFocus != null)
						myFocus.onKeyboardCmd(id);
					break;
				case keyBackSpace :
					if(myFocus != null)
						myFocus.onKeyboardCmd(id);
					break;
				case keyClearAll :
					if(myFocus != null)
						myFocus.onKeyboardCmd(id);
					break;
				case keyReturn :
					if(myFocus != null)
						myFocus.onKeyboardCmd(id);
					break;
				default :
					if(myFocus != null) {
						string strValue = aktPage.getText(id);
						if(!string.IsNullOrEmpty(strValue)) {
							myFocus.onKeyboardChar(strValue);
							if(isShift) {
								isShift = false;
								setLayoutPage();
								if(shiftArea != null)
									shiftArea._secState = isShift;
							}
						}
					}
					break;
			}
		}
		
		/// <summary>
		/// Physical shift sets the flag here and clears it on key up, so it works while held. The
		/// on-screen shift toggles instead.
		/// </summary>
		private void OnKeyDown(object sender, KeyEventArgs args) {
			if(myFocus != null) {
				switch(args.Key) {
					case Key.LeftShift :
					case Key.RightShift :
						isShift = true;
						setLayoutPage();
						if(shiftArea != null)
							shiftArea._secState = isShift;
						break;
					default :
						break;
				}
			}
		}
		
		private void OnKeyUp(object sender, KeyEventArgs args) {
			if(myFocus != null) {
				switch(args.Key) {
					case Key.Capital :
						isCapsLock = !isCapsLock;
						setLayoutPage();
						if(capsArea != null)
							capsArea._secState = isCapsLock;
						break;
					case Key.LeftShift :
					case Key.RightShift :
						isShift = false;
						setLayoutPage();
						if(shiftArea != null)
							shiftArea._secState = isShift;
						break;
					case Key.LeftAlt :
					case Key.RightAlt :
						isSecondLanguage = !isSecondLanguage;
						setLayoutPage();
						break;
					case Key.LeftCtrl :
					case Key.RightCtrl :
						isSpecialCharacter = !isSpecialCharacter;
						setLayoutPage();
						break;
					case Key.Back :
						myFocus.onKeyboardCmd(keyBackSpace);
						break;
					case Key.Delete :
						myFocus.onKeyboardCmd(keyClearAll);
						break;
					case Key.Return :
						myFocus.onKeyboardCmd(keyReturn);
						break;
					case Key.Tab :
						// Shift+Tab moves left and Tab alone moves right.
						myFocus.onKeyboardCmd(isShift ? keyTabLeft : keyTabRight);
						break;
					default :
						break;
				}
			}
		}
		
		/// <summary>
		/// Back and Return already arrive as commands through OnKeyUp, so their text forms, and
		/// escape, are dropped here to avoid sending them twice.
		/// </summary>
		private void OnTextInput(object sender, TextCompositionEventArgs args) {
			if(myFocus != null) {
				switch(args.Text) {
					case "\b" : // back space
					case "\r" : // return
					case "\u001b" : // escape
						break;
					default :
						myFocus.onKeyboardChar(args.Text);
						break;
				}
			}
		}
		
		private CTastaturLayout aktLayout;
		
		/// <summary>
		/// The page index is (caps XOR shift ? 1 : 0) + (special ? 2 : 0). With caps and shift both
		/// on, the XOR is false and the special flag is off, so page 0 is used. With caps and
		/// special on, page 3 is used. When the layout is missing nothing changes. When the page is
		/// missing, aktPage becomes null and the labels are left alone.
		/// </summary>
		private void setLayoutPage() {
			try {
				if(isSecondLanguage)
					aktLayout = myLayout[1];
				else
					aktLayout = myLayout[0];
					
				if(aktLayout != null) {
					if( !(isCapsLock ^ isShift) && !isSpecialCharacter)
						aktPage = aktLayout.getPage(0);
					else if( isShift ^ isCapsLock && !isSpecialCharacter)
						aktPage = aktLayout.getPage(1);
					else if( !(isShift ^ isCapsLock) && isSpecialCharacter)
						aktPage = aktLayout.getPage(2);
					else if( isShift ^ isCapsLock && isSpecialCharacter )
						aktPage = aktLayout.getPage(3);
						
					if(aktPage != null) {
						string strText;
						foreach(int keyId in clickDict.Keys) {
							strText = aktPage.getText(keyId);
							
							// Keys not on the page get an empty label, and translation is turned
							// off so the page text shows as written.
							clickDict[keyId].shouldTranslate = false;
							clickDict[keyId]._text = strText;
						}
					}
				}
			}
			catch(Exception e) {
				CLog.logError(this.GetType().FullName, e);
			}
		}

		private List<CPopupClickAreaData> clickListData;
		private List<CPopupClickArea> clickList;
		private Dictionary<int,CPopupClickArea> clickDict;
		
		private Canvas displayCanvas;
		
		private Canvas baseCanvas;
		private CIconVector bgIcon;
		
		private CTastaturLayoutPage aktPage;

		private CPopupClickArea capsArea;
		private CPopupClickArea shiftArea;

		private IAlphaField myFocus;

		private int myTop;
		private int myLeft;
		private int myWidth;
		private int myHeight;

		/// <summary>
		/// Control key ids; character keys must use other ids so that onKeyUp reaches its default
		/// case.
		/// </summary>
		public const int keyCapsLock = 901;
		public const int keyToggleLanguage = 902;
		public const int keyToggleSpecial = 903;
		public const int keyShift = 904;
		public const int keyTabLeft = 905;
		public const int keyTabRight = 906;
		public const int keyBackSpace = 907;
		public const int keyClearAll = 908;
		public const int keyReturn = 909;

		private void this_MouseLeftButtonDown(object sender, MouseEventArgs args) {
		}

		private void this_MouseLeftButtonUp(object sender, MouseEventArgs args) {
		}

		private void this_MouseLeave(object sender, EventArgs args) {
		}
	}
}
