/*
 * Provides a horizontal bar with left and right navigation buttons, a text field, a background
 * icon and up to two optional action buttons, configured from XML. CQuadSubControlData reads the
 * element's position and size plus one child element per part, and keeps the text and background
 * left and width as integers for later relayout. CQuadSubControl takes that data at construction
 * and creates the parts in run. It shifts the text and background sideways when action or
 * navigation buttons are switched on or off. loadDefaultData must run before the parameterless
 * constructor.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System;
using System.Windows.Controls;
using System.Xml;
using dalnetix.UI.Extension;

namespace dalnetix
{
	public class CQuadSubControlData
	{
		internal int myTop = 0;
		internal int myLeft = 0;
		internal int myWidth = 0;
		internal int myHeight = 0;
		internal CButtonData btnLeftData = null;
		internal CButtonData btnRightData = null;
		internal CTextData textData = null;
		internal CIconVectorData bgIconData = null;
		/// <summary>
		/// The integer fields below hold the parsed txt and ico_bg geometry that the shrink and
		/// expand methods start from.
		/// </summary>
		private CButtonData actionButton1Data;
		private CButtonData actionButton2Data;
		private int backgroundLeft;
		private int backgroundWidth;
		private int textLeft;
		private int textWidth;

		internal CButtonData ActionButton1Data { get { return actionButton1Data; } }
		internal CButtonData ActionButton2Data { get { return actionButton2Data; } }
		internal int BackgroundLeft { get { return backgroundLeft; } }
		internal int BackgroundWidth { get { return backgroundWidth; } }
		internal int TextLeft { get { return textLeft; } }
		internal int TextWidth { get { return textWidth; } }

		public CQuadSubControlData(XmlReader _xml)
		{
			loadXmlData(_xml);
		}

		private void loadXmlData(XmlReader _xml)
		{
			// ReadSubtree limits reading to the current element, so the caller's reader finishes
			// on this element and its siblings are left unread.
			using (XmlReader reader = _xml.ReadSubtree())
			{
				reader.MoveToContent();
				// An empty element leaves every field at 0 or null.
				if (!reader.IsEmptyElement)
				{
					if (reader.HasAttributes)
					{
						int tmpInt32 = 0;

						// A missing or non-numeric attribute keeps the default 0.
						if (Int32.TryParse(reader.GetAttribute("top"), out tmpInt32))
						{ myTop = tmpInt32; }

						if (Int32.TryParse(reader.GetAttribute("left"), out tmpInt32))
						{ myLeft = tmpInt32; }

						if (Int32.TryParse(reader.GetAttribute("width"), out tmpInt32))
						{ myWidth = tmpInt32; }

						if (Int32.TryParse(reader.GetAttribute("height"), out tmpInt32))
						{ myHeight = tmpInt32; }
					}

					while (reader.Read())
					{
						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (reader.Name)
								{
									// A later element with the same name replaces the earlier one.
									case "btn_action1":
										actionButton1Data = new CButtonData(reader);
										break;
									case "btn_action2":
										actionButton2Data = new CButtonData(reader);
										break;
									case "btn_left":
										btnLeftData = new CButtonData(reader);
										break;
									case "btn_right":
										btnRightData = new CButtonData(reader);
										break;
									case "txt":
										textData = new CTextData(reader);
										// TryParse leaves 0 when the string does not parse.
										Int32.TryParse(textData.myLeft, out textLeft);
										Int32.TryParse(textData.myWidth, out textWidth);
										break;
									case "ico_bg":
										bgIconData = new CIconVectorData(reader);
										Int32.TryParse(bgIconData.myLeft, out backgroundLeft);
										Int32.TryParse(bgIconData.myWidth, out backgroundWidth);
										break;
								}

								break;
						}
					}
				}
			}
		}
	}

	public class CQuadSubControl : Canvas
	{
		/// <summary>
		/// Shared default layout from loadDefaultData, used by the parameterless constructor.
		/// </summary>
		private static CQuadSubControlData defaultData = null;
		private CQuadSubControlData myData = null;
		private CButton actionButton1 = null;
		private CButton actionButton2 = null;
		private CButton myBtnLeft = null;
		private CButton myBtnRight = null;
		private CIconVector myBgIcon = null;
		private CText myText = null;

		private DelegateOnClick myOnClickLeft;
		private DelegateOnClick myOnClickRight;
		private DelegateOnClick myOnClickAction1;
		private DelegateOnClick myOnClickAction2;

		public string ActionButton1Icon { set { actionButton1.SetIcons(value); } }
		public string ActionButton2Icon { set { actionButton2.SetIcons(value); } }

		/// <summary>
		/// Reports whether a callback was given to run, not whether the button is currently active.
		/// This flag drives the text and background width arithmetic.
		/// </summary>
		private bool hasAction1 { get { return myOnClickAction1 != null; } }
		private bool hasAction2 { get { return myOnClickAction2 != null; } }

		public delegate void DelegateOnClick();

		public CQuadSubControl()
		{
			loadData(defaultData);
		}

		public CQuadSubControl(CQuadSubControlData _data)
		{
			loadData(_data);
		}

		/// <summary>
		/// Places and sizes this canvas from the data, which must not be null.
		/// </summary>
		private void loadData(CQuadSubControlData _data)
		{
			myData = _data;
			this.Left(myData.myLeft);
			this.Top(myData.myTop);
			FrameworkElementExtensions.Width(this, myData.myWidth);
			FrameworkElementExtensions.Height(this, myData.myHeight);
		}

		public static void loadDefaultData(XmlReader _xml)
		{
			defaultData = new CQuadSubControlData(_xml);
		}

		/// <summary>
		/// Runs without action buttons.
		/// </summary>
		public void run(DelegateOnClick _onClickLeft, DelegateOnClick _onClickRight)
		{
			this.run(_onClickLeft, _onClickRight, null, null);
		}

		/// <summary>
		/// Action buttons are created only for non-null callbacks, and if either exists the text is
		/// narrowed at once. Exceptions are logged, so parts created before a failure stay in
		/// place.
		/// </summary>
		public void run(DelegateOnClick _onClickLeft, DelegateOnClick _onClickRight, DelegateOnClick _onClickAction1, DelegateOnClick _onClickAction2)
		{
			try
			{
				myOnClickLeft = _onClickLeft;
				myOnClickRight = _onClickRight;
				myOnClickAction1 = _onClickAction1;
				myOnClickAction2 = _onClickAction2;

				myBgIcon = CIconVector.create(myData.bgIconData, this);
				myBtnLeft = CButton.create(myData.btnLeftData, this, onBtnLeftClick);
				myBtnRight = CButton.create(myData.btnRightData, this, onBtnRightClick);
				myText = CText.create(myData.textData, this);


				if (hasAction1)
					actionButton1 = CButton.create(myData.ActionButton1Data, this, OnAction1);

				if (hasAction2)
					actionButton2 = CButton.create(myData.ActionButton2Data, this, OnAction2);

				if (actionButton1 != null || actionButton2 != null)
					ShrinkText();
			}
			catch (Exception e)
			{
				CLog.logError(this.GetType().FullName, e);
			}
		}

		/// <summary>
		/// Clears every created part and drops the callbacks and data, so a later run would find no
		/// data.
		/// </summary>
		public void clear()
		{
			try
			{
				if (actionButton1 != null)
				{
					actionButton1.clear();
					actionButton1 = null;
				}

				if (actionButton2 != null)
				{
					actionButton2.clear();
					actionButton2 = null;
				}

				if (myBtnLeft != null)
				{
					myBtnLeft.clear();
					myBtnLeft = null;
				}

				if (myBtnRight != null)
				{
					myBtnRight.clear();
					myBtnRight = null;
				}

				if (myBgIcon != null)
				{
					myBgIcon.clear();
					myBgIcon = null;
				}

				if (myText != null)
				{
					myText.clear();
					myText = null;
				}

				myOnClickAction1 = null;
				myOnClickAction2 = null;
				myOnClickLeft = null;
				myOnClickRight = null;
				myData = null;
			}
			catch (Exception e)
			{
				CLog.logError(this.GetType().FullName, e);
			}
		}

		public bool _leftActive
		{
			set
			{
				if (myBtnLeft != null)
				{
					myBtnLeft._active = value;
				}
			}
		}

		public bool _rightActive
		{
			set
			{
				if (myBtnRight != null)
				{
					myBtnRight._active = value;
				}
			}
		}

		public bool Action1Active
		{
			get
			{
				if (actionButton1 == null)
					return false;

				return actionButton1._active;
			}

			set
			{
				// Acts only on a change of state, so setting the same value again does nothing.
				if (actionButton1 != null && actionButton1._active != value)
				{
					if (value)
					{
						// With the left button enabled, the action button sits just right of it,
						// at x equal to its width; otherwise it takes the left button's position.
						if (myBtnLeft.IsEnabled)
							actionButton1.Left(myBtnLeft.Width);
						else
							actionButton1.Left(myBtnLeft.Left());

						actionButton1.Enable();
						ShrinkText();
					}
					else
					{
						actionButton1.Disable();
						// Action2Active is read before _active changes below, so it reflects the
						// other button's current state.
						if (Action2Active)
							ShrinkText();
						else
							ExpandText();
					}

					actionButton1._active = value;
				}
			}
		}

		public bool Action2Active
		{
			get
			{
				if (actionButton2 == null)
					return false;

				return actionButton2._active;
			}

			set
			{
				if (actionButton2 != null && actionButton2._active != value)
				{
					if (value)
					{
						// Placed just left of an enabled right button: width 800, right button 80
						// and action 60 give x 660. Otherwise it takes the right button's
						// position.
						if (myBtnRight.IsEnabled)
							actionButton2.Left(Width - myBtnRight.Width - actionButton2.Width);
						else
							actionButton2.Left(myBtnRight.Left());

						actionButton2.Enable();
						ShrinkText();
					}
					else
					{
						actionButton2.Disable();
						if (Action1Active)
							ShrinkText();
						else
							ExpandText();
					}

					actionButton2._active = value;
				}
			}
		}

		public string _text 
		{ 
			set 
			{
				if (myText != null)
				{
					myText._text = value;
				}
			}
		}

		/// <summary>
		/// Enabling both navigation buttons narrows the background to its configured slice minus
		/// the action-button widths. Disabling stretches it to the control's own left and width.
		/// </summary>
		public bool NavigationActive
		{
			set
			{
				if (value)
				{
					myBtnLeft.Enable();
					myBtnRight.Enable();
					ShrinkBackground();
				}
				else
				{
					myBtnLeft.Disable();
					myBtnRight.Disable();
					ExpandBackground();
				}

				_leftActive = value;
				_rightActive = value;
			}
		}

		private void ExpandBackground()
		{
			myBgIcon.Collapse();
			myBgIcon._left = myData.myLeft;
			myBgIcon._width = myData.myWidth;
			myBgIcon.Enable();
		}

		/// <summary>
		/// Starts from the parsed ico_bg geometry. Left 80, width 640, action 1 of 50 and action 2
		/// of 60 give left 130 and width 530.
		/// </summary>
		private void ShrinkBackground()
		{
			myBgIcon.Collapse();
			myBgIcon._left = myData.BackgroundLeft;
			myBgIcon._width = myData.BackgroundWidth;

			if (hasAction1)
			{
				myBgIcon._left += (int)actionButton1.Width;
				myBgIcon._width -= (int)actionButton1.Width;
			}

			if (hasAction2)
				myBgIcon._width -= (int)actionButton2.Width;

			myBgIcon.Enable();
		}

		/// <summary>
		/// Restores the parsed text geometry without any action-button insets.
		/// </summary>
		private void ExpandText()
		{
			myText.Collapse();
			myText._left = myData.TextLeft;
			myText._width = myData.TextWidth;
			myText.Enable();
		}

		/// <summary>
		/// Starts from the parsed txt geometry. With TextLeft 100, TextWidth 400, action 1 of 50
		/// and action 2 of 60, both buttons give left 150 and width 290. Action 2 alone gives left
		/// 160 and width 280, insetting the text by the same amount on both sides.
		/// </summary>
		private void ShrinkText()
		{
			myText.Collapse();
			myText._left = myData.TextLeft;
			myText._width = myData.TextWidth;

			if (hasAction1)
			{
				myText._left += (int)actionButton1.Width;
				myText._width -= (int)actionButton1.Width;
			}

			if (hasAction2)
			{
				if (!hasAction1)
				{
					myText._left += (int)actionButton2.Width;
					myText._width -= (int)actionButton2.Width;
				}

				myText._width -= (int)actionButton2.Width;
			}

			myText.Enable();
		}

		private void onBtnLeftClick()
		{
			if (myOnClickLeft != null)
			{
				myOnClickLeft();
			}
		}

		private void onBtnRightClick()
		{
			if (myOnClickRight != null)
			{
				myOnClickRight();
			}
		}

		/// <summary>
		/// Checks that a callback was given before invoking it.
		/// </summary>
		private void OnAction1()
		{
			if (hasAction1)
				myOnClickAction1();
		}

		private void OnAction2()
		{
			if (hasAction2)
				myOnClickAction2();
		}
	}
}
