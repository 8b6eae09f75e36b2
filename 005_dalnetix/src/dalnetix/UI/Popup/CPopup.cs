/*
 * Builds modal popups on a WPF panel from XML layout data. A static Data object is loaded once per
 * popup type. Run lays out the canvas and its click areas on a display panel. Show adds the popup,
 * marks an owner, disables ancestor content and fades in, and Hide fades out before OnHide undoes
 * each of those steps. Key releases arrive in onKeyUp as numeric ids that each class maps to OK,
 * Cancel or its own actions, with results passed to the onFinish callback, and the expected call
 * order is LoadDesignData, Run, then Show and Hide.
 */
#region Imports
using System.Collections.Generic;

using System;
using System.Xml;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using dalnetix.UI.Extension;

#endregion


namespace dalnetix.UI.Popup
{
    /*-----------------------------------------------------------------------------------------*/
	public abstract class CPopup : Canvas, IPopupBase
	{
        /// <summary>
        /// The numeric value is cast to a byte for the ancestor disable and enable helpers in Show
        /// and OnHide, so the numbers matter: Parent is 1 and GreatGreatGrandParent is 4.
        /// </summary>
        public enum AncestryModality : byte
        {
            None            = 0,
            Parent          = 1,
            GrandParent     = 2,
            GreatGrandParent= 3,
            GreatGreatGrandParent = 4
        }
        /// <summary>
        /// Result handed to the onFinish callback; the colour picker raises Update for a finished
        /// drag while staying open, and onFinishColorPad keeps the colour pad open on Update.
        /// </summary>
        public enum PopupResult : byte
        {
            None    = 0,
            OK      = 1,
            Cancel  = 2,
            Update  = 3
        }

		/// <summary>
		/// Layout shared by every popup instance and read by the base Run. Subclass LoadDesignData
		/// methods fill it only while it is still null, so whichever design is loaded first
		/// supplies the base size, title and OK/Cancel areas for all popup types.
		/// </summary>
		protected static CPopup.Data data;

        /// <summary>
        /// Panel passed to Run; Show adds the popup to its children and OnHide removes it. While
        /// null, Show shows nothing and Offset returns 0.
        /// </summary>
        private System.Windows.Controls.Panel display;

        /// <summary>
        /// One storyboard reused for both the fade-in in Show and the fade-out in Hide.
        /// </summary>
        private Storyboard storyboard;

        #region UI Elements

        private CIconVector backgroundIcon;
        private CText title;

        private CPopupClickArea clickOkay;
        private CPopupClickArea clickCancel;

        #endregion

        #region Members

        /// <summary>
        ///     Function to be called when popup closes
        /// </summary>
        private System.Action<PopupResult> onFinish;

        /// <summary>
        /// Defaults to Parent; the same value is used to disable ancestors in Show and to re-enable
        /// them in OnHide, so changing it between the two re-enables a different level than was
        /// disabled.
        /// </summary>
        private AncestryModality modality;

        /// <summary>
        ///     Owner is a canvas to which a mark should be applied  
        ///     when popup is shown and to which the mark should be removed once popup is hidden
        /// </summary>
        private IMarkableCanvas owner;

        /// <summary>
        /// Taken in Run from a display that implements IPopupVisualParent; otherwise it keeps its
        /// previous value, initially 0.
        /// </summary>
        private double topOffset;

        private short fadingDuration;

        #endregion

        #region Constructors

        /// <summary>
        /// Parent modality and a fade duration of 250 are the defaults; layout and child elements
        /// are not created until Run.
        /// </summary>
        public CPopup() : base()
        {
            modality = AncestryModality.Parent;
            fadingDuration = 250;

            storyboard = new Storyboard();
        }

        /// <summary>
        /// Loads the shared layout once; later calls are ignored while data is set. Must run before
        /// Run, which reads data directly.
        /// </summary>
        public static void LoadDesignData( System.Xml.XmlReader xml )
        {
            if (data == null)
            {
                data = new Data( xml );
            }
        }

        #endregion

        /// <summary>
        /// Canvas.Left and Canvas.Top set on this element; they position it only when its parent
        /// panel is a Canvas.
        /// </summary>
        protected double Left
        {
            get { return (double)GetValue( LeftProperty ); }
            set { SetValue( LeftProperty, value ); }
        }
        protected double Top
        {
            get { return (double)GetValue( TopProperty ); }
            set { SetValue( TopProperty, value ); }
        }
        /// <summary>
        /// Signed vertical shift used in Run: positive when the display is at least as tall as the
        /// popup, negative otherwise. With display height 600, popup height 200 and topOffset 40
        /// this returns 40.
        /// </summary>
        protected virtual double Offset
        {
            get
            {
                if (display == null) { return 0; }

                bool higherThanBase = display.Height >= data.Height;

                return higherThanBase ? topOffset : -topOffset;
            }
        }

        #region Properties

        protected CIconVector BackgroundIcon
        {
            get { return backgroundIcon; }
            set { backgroundIcon = value; }
        }
        protected CText Title
        {
            get { return title; }
            private set { title = value; }
        }
        protected CPopupClickArea ClickOkay
        {
            get { return clickOkay; }
            private set { clickOkay = value; }
        }
        protected CPopupClickArea ClickCancel
        {
            get { return clickCancel; }
            private set { clickCancel = value; }
        }

        /// <summary>
        ///     Function to be called when popup closes
        /// </summary>
        protected Action<PopupResult> OnFinish
        {
            get { return onFinish; }
            private set { onFinish = value; }
        }

        public AncestryModality Modality
        {
            get { return modality; }
            set { modality = value; }
        }

        /// <summary>
        ///     Owner is a canvas to which a mark should be applied  
        ///     when popup is shown and to which the mark should be removed once popup is hidden
        /// </summary>
        protected IMarkableCanvas Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public short FadingDuration
        {
            get { return fadingDuration; }
            set { fadingDuration = value; }
        }

        /// <summary>
        /// When false, Run creates no cancel area and ClickCancel stays null; CPopup never sets it,
        /// so only subclasses that assign it get a second button.
        /// </summary>
        protected bool SecondButton
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Builds the popup on the given panel from the shared data: centres it horizontally,
        /// centres it vertically shifted by half of Offset, then creates the background icon, title
        /// and click areas as children of this canvas. A failure such as a null display or unloaded
        /// data is logged and leaves the popup partly built.
        /// </summary>
        public virtual void Run( System.Windows.Controls.Panel display )
        {
			try
			{
                this.display = display;

                IPopupVisualParent popupVisualParent = display as IPopupVisualParent;
                if (popupVisualParent != null)
                {
                    topOffset = popupVisualParent.TopOffset;
                }
				
				// Example: display 800 x 600, popup 250 x 200 and Offset 40 give Left (800 - 250)
				// / 2 = 275 and Top (600 + 40 - 200) / 2 = 220.
				Left	= (this.display.Width - data.Width) / 2; 
                Top     = (this.display.Height + Offset - data.Height) / 2;

				Width	= data.Width; 
				Height	= data.Height;

                // A fully transparent but non-null brush makes the whole canvas take mouse hits
                // instead of letting them fall through to elements behind it.
                Background = new SolidColorBrush( Color.FromArgb( 0, 0, 0, 0 ) );

                backgroundIcon = CIconVector.create( data.BackgroundIconName, 
                                                     data.Width, data.Height, this );

				title = CText.create( data.TitleData, this );

				// The ids 1 and 2 given to the click areas are the key values that onKeyUp maps to
				// OK and Cancel.
				clickOkay = CPopupClickArea.create( this, data.ClickOkayData, this, 1 );

                if (SecondButton)
                {
                    clickCancel = CPopupClickArea.create( this, data.ClickCancelData, this, 2 );
                }
			}
			catch (System.Exception _ex)
			{
				CLog.logError( GetType().FullName, _ex );
			}
		}

        /// <summary>
        ///     Displays popup on current display
        /// </summary>
        public virtual void Show( string title, Action<PopupResult> onFinish )
        {
            // The title element is created in Run, so calling Show first throws here and the
            // exception is only logged.
            try
            {
                this.title._text = title;
                // The callback stays set until OnHide clears it, so results can be reported more
                // than once while the popup is open.
                this.onFinish = onFinish;

                if (display != null)
                {
                    highlight( true );

                    // Re-showing a visible popup must not add it again; adding a child the panel
                    // already holds throws.
                    if (!display.Children.Contains( this ))
                    {
                        display.Children.Add( this );
                    }
                    // Disables surrounding content up to the modality level, then enables the
                    // popup itself so it stays the active part before fading in.
                    this.DisableParentChildrenAndSiblings( (byte)modality );
                    this.Enable();
                    this.FadeIn( storyboard, fadingDuration );
                }
            }
            catch (System.Exception _ex)
            {
                CLog.logError( GetType().FullName, _ex );
            }
		}
        /// <summary>
        ///     Displays popup on current display with 'defined' owner
        /// </summary>
        /// <param name="owner">
        ///     Owner is a canvas to which a mark should be applied  
        ///     when popup is shown and to which the mark should be removed once popup is hidden
        /// </param>
        public virtual void Show( string title, Action<PopupResult> onFinish , IMarkableCanvas owner )
        {
            // Owner is stored before the base Show so highlight can mark it.
            this.owner = owner;
            Show( title, onFinish );
        }

        /// <summary>
        /// Hiding is deferred: OnHide runs only when the fade-out completes, so during the fade the
        /// popup stays on the display and keeps its callback.
        /// </summary>
        public virtual void Hide()
        {
            // Subscribed just before fading out and removed again in OnHide, so a later fade on
            // the same storyboard does not hide the popup.
            storyboard.Completed += OnHide;
            this.FadeOut( storyboard, fadingDuration );
		}
        /// <summary>
        /// Reverses Show: drops the callback so no result is reported after hiding, disables the
        /// popup, re-enables ancestors at the same modality level, unmarks the owner and removes
        /// the popup from the display.
        /// </summary>
        private void OnHide( object sender, EventArgs args )
        {
            try
            {
                onFinish = null;

                this.Disable();
                this.EnableParentChildrenAndSiblings( (byte)modality );

                if (display != null)
                {
                    highlight( false );

                    if (display.Children.Contains( this ))
                    {
                        display.Children.Remove( this );
                    }
                }
                // Cleared after unmarking, so a later Show without an owner does not mark the
                // previous one.
                owner = null;
            }
            catch (System.Exception _ex)
            {
                CLog.logError( GetType().FullName, _ex );
            }
            finally
            {
                // In finally so the handler is removed even when cleanup throws.
                storyboard.Completed -= OnHide;
            }
        }

        #region Events

        /// <summary>
        /// Key presses are ignored by default; popups act on key release.
        /// </summary>
        public virtual void onKeyDown( int key, bool isPrimary )
        { }

        /// <summary>
        /// Only the primary release of key 1 or 2 acts here; subclasses handle their own ids and
        /// forward 1 and 2.
        /// </summary>
        public virtual void onKeyUp( int key, bool isPrimary )
        {
            if (isPrimary)
            {
                switch (key)
                {
                    case 1: OnOk(); break;
                    case 2: OnCancel(); break;
                }
            }
        }

        #endregion

        #region triggered events

		/// <summary>
		/// Each result method does nothing once OnHide has cleared onFinish or when Show was given
		/// a null callback.
		/// </summary>
		protected virtual void OnOk()
		{
            if (onFinish != null)
            {
                onFinish( PopupResult.OK );
            }
		}
		protected virtual void OnCancel()
		{
            if (onFinish != null)
            {
                onFinish( PopupResult.Cancel );
            }
		}
		protected virtual void OnUpdate()
		{
            if (onFinish != null)
            {
                onFinish( PopupResult.Update );
            }
		}

        /// <summary>
        /// Marks the owner when enable is true and unmarks it when false; without an owner nothing
        /// happens.
        /// </summary>
        private void highlight( bool enable ) 
        {
            bool on = true;

            if (owner != null)
            {
                if (enable == on)
                {
                    owner.Mark();
                }
                else
                {
                    owner.Unmark();
                }
            }
        }

        #endregion

        /*-----------------------------------------------------------------------------------------*/

        #region Data

        protected class Data
		{
            private int left;
            private int top;

            /// <summary>
            /// Width and height set both the popup size and its centring in Run.
            /// </summary>
            private int width;
            private int height;
            
			
			#region Constructor

			/// <summary>
			/// Parsing runs in this constructor, and LoadData calls the virtual LoadDataAdditions,
			/// so subclass overrides fill their properties before the subclass constructor body
			/// runs.
			/// </summary>
			public Data( System.Xml.XmlReader xml )
			{
				LoadData( xml );
			}

            #endregion

            #region Properties

            public CTextData TitleData { get; private set; }

            public CPopupClickAreaData ClickOkayData { get; private set; }
            public CPopupClickAreaData ClickCancelData { get; private set; }

            public string BackgroundIconName { get; private set; }

            public int Left
            {
                get { return left; }
            }
            public int Top
            {
                get { return top; }
            }
            public int Width
            {
                get { return width; }
            }
            public int Height
            {
                get { return height; }
            }

            #endregion

            #region IO

			/// <summary>
			/// Reads the root element's attributes, then walks the elements below it; the three it
			/// knows are parsed in place and any other element is handed to LoadDataAdditions as
			/// its own subtree reader.
			/// </summary>
			protected void LoadData( System.Xml.XmlReader xml )
			{
				xml.MoveToContent();

				if (xml.HasAttributes)
				{
					// Missing or non-numeric attributes fall back to defaults, e.g. width="abc"
					// gives 250. If the root has no attributes at all these stay 0 and
					// BackgroundIconName stays null.
					if (!int.TryParse( xml.GetAttribute( "top" ), out top )) { top = 50; }
                    if (!int.TryParse( xml.GetAttribute( "left" ), out left )) { left = 50; }
					
					if (!int.TryParse( xml.GetAttribute( "width" ), out width )) { width = 250; }
					if (!int.TryParse( xml.GetAttribute( "height" ), out height )) { height = 200; }

                    BackgroundIconName = xml.GetAttribute( "ico" );
				}

				// A repeated element name overwrites the earlier result, so the last title,
				// click_okay or click_cancel wins.
				while (xml.Read())
				{
					if (xml.NodeType == System.Xml.XmlNodeType.Element)
					{
                        string nodeName = xml.Name;

                        switch (nodeName)
                        {
							case "title":
								TitleData = new CTextData( xml );
								break;

							case "click_okay":
								ClickOkayData = new CPopupClickAreaData( xml );
								break;

							case "click_cancel":
								ClickCancelData = new CPopupClickAreaData( xml );
								break;
							
							default:
								// Disposing the subtree reader leaves the outer reader at the end
								// of that element, so the loop resumes after it and the subclass
								// only sees that element's subtree.
								using (System.Xml.XmlReader subTree = xml.ReadSubtree())
								{
									LoadDataAdditions( subTree );
								}
								break;
						}
					}
                }
			}
            /// <summary>
            /// Hook for subclass elements; this base version ignores them, so names no class
            /// recognises end up discarded here.
            /// </summary>
            protected virtual void LoadDataAdditions( System.Xml.XmlReader xml )
            { }

            #endregion
		}

        #endregion
	}

    /*-----------------------------------------------------------------------------------------*/

    public class CColorPadPopup : CPopup, IUserSettings
    {
        #region Members

        /// <summary>
        /// Hides CPopup.data inside this class with the colour pad's own layout, which also holds
        /// its extra click areas.
        /// </summary>
        protected static new CColorPadPopup.Data data;
        private static CColorPadPopup item;

        /// <summary>
        /// All colour sets loaded from user settings plus any added by SelectColorSet;
        /// writeUserSettings saves the whole list.
        /// </summary>
        private List<ColorSet> colorSets;
        /// <summary>
        /// Currently selected set used by GetRGBValue; null until settings supply a set or
        /// SelectColorSet runs.
        /// </summary>
        private ColorSet colorSet;

        private CPopupClickArea clickTestButton;
        private CPopupClickArea clickSaveButton;

        private CPopupClickArea clickSlot1;
        private CPopupClickArea clickSlot2;
        private CPopupClickArea clickSlot3;

        #endregion

        #region Singleton

        /// <summary>
        /// Created on first access and returned on every later one.
        /// </summary>
        public static CColorPadPopup Item
        {
            get
            {
                if (item == null)
                {
                    item = new CColorPadPopup();
                }
                return item;
            }
        }

        #endregion

        public ColorSet ColorSet { get { return colorSet; } }

        #region Properties

        protected CPopupClickArea ClickTestButton
        {
            get { return clickTestButton; }
            private set { clickTestButton = value; }
        }
        protected CPopupClickArea ClickSaveButton
        {
            get { return clickSaveButton; }
            private set { clickSaveButton = value; }
        }
        protected CPopupClickArea ClickSlot1
        {
            get { return clickSlot1; }
            private set { clickSlot1 = value; }
        }
        protected CPopupClickArea ClickSlot2
        {
            get { return clickSlot2; }
            private set { clickSlot2 = value; }
        }
        protected CPopupClickArea ClickSlot3
        {
            get { return clickSlot3; }
            private set { clickSlot3 = value; }
        }

        #endregion

        #region Constructors

        public CColorPadPopup()
            : base()
        {
            colorSets = new List<ColorSet>();
        }

        /// <summary>
        /// Parses the colour pad layout once and also installs it as the base layout if no popup
        /// type has done so yet.
        /// </summary>
        public static new void LoadDesignData( System.Xml.XmlReader xml )
        {
            if (data == null)
            {
                data = new CColorPadPopup.Data( xml );
            }

            if (CPopup.data == null)
            {
                CPopup.data = data;
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// Replaces the list with one ColorSet per set element and selects the first; with no set
        /// elements the list ends empty and the previous selection is left as it was.
        /// </summary>
        public virtual void onLoadUserSettings( System.Xml.XmlReader xml )
        {
            CLog.logInfo( "Color-Pad: on load Settings" );

            colorSets.Clear();

            while (xml.Read())
            {
                if (xml.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string _nodeName = xml.Name;

                    switch (_nodeName)
                    {
                        case "set":
                            {
                                colorSets.Add( new ColorSet( xml ) );
                            }
                            break;
                    }
                }
            }

            if (colorSets.Count > 0)
            {
                colorSet = colorSets[0];
            }
        }
        /// <summary>
        /// Writes a colorpad element wrapping every set in list order.
        /// </summary>
        public virtual void writeUserSettings( System.Xml.XmlWriter xml )
        {
            CLog.logInfo( "Color-Pad: write Settings" );

            xml.WriteStartElement( "colorpad" );

            foreach (ColorSet set in colorSets)
            {
                set.WriteXML( xml );
            }

            xml.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// Selects the set whose ID equals deviceID, creating and storing a new one when none
        /// matches, so colorSet is never null afterwards. The loop has no break, so with duplicate
        /// IDs the last match wins; an unknown ID 7 appends ColorSet(7).
        /// </summary>
        public void SelectColorSet( int deviceID )
        {
            colorSet = null;
            foreach (ColorSet set in colorSets)
            {
                if (set.ID == deviceID)
                {
                    colorSet = set;
                }
            }
            if (colorSet == null)
            {
                colorSet = new ColorSet( deviceID );
                colorSets.Add( colorSet );
            }
        }

        /// <summary>
        /// Returns the RGB of the first preset in the selected set with the given id, or black (0,
        /// 0, 0) when none matches; a null colorSet throws.
        /// </summary>
        protected dalnetix.Data.RGBValue GetRGBValue( int id )
        {
            foreach (ColorPreset preset in colorSet.ColorPresets)
            {
                if (preset.ID == id)
                {
                    return preset.RGB;
                }
            }
            return new dalnetix.Data.RGBValue( 0, 0, 0 );
        }

		/// <summary>
		/// Adds the pad's own click areas after the base layout; ids 3, 4 and 10 to 12 are the keys
		/// onKeyUp maps to test, save and slots 1 to 3. Skipped when the pad layout was never
		/// loaded.
		/// </summary>
		public override void Run( System.Windows.Controls.Panel display )
		{
            base.Run( display );

            if (data != null)
			{
                clickTestButton = CPopupClickArea.create( this, data.ClickTestButtonData, this, 3 );
                clickSaveButton = CPopupClickArea.create( this, data.ClickSaveButtonData, this, 4 );

                clickSlot1 = CPopupClickArea.create( this, data.ClickSlot1Data, this, 10 );
                clickSlot2 = CPopupClickArea.create( this, data.ClickSlot2Data, this, 11 );
                clickSlot3 = CPopupClickArea.create( this, data.ClickSlot3Data, this, 12 );
			}
		}

		/// <summary>
		///     Displays popup on current display
		/// </summary>
		public void Show( string title, object test, Action<PopupResult> onFinish )
		{
            base.Show( title, onFinish );
		}
        /// <summary>
		///     Displays popup on current display with 'defined' owner
		/// </summary>
		/// <param name="owner">
		///     Owner is a canvas to which a mark should be applied  
		///     when popup is shown and to which the mark should be removed once popup is hidden
		/// </param>
		public void Show( string title, string text, Action<PopupResult> onFinish , IMarkableCanvas owner )
		{
			// The string text binds to the object parameter of the three-argument Show above.
			this.Owner = owner;
			Show( title, text, onFinish );
		}
		
        /// <summary>
        /// Keys 1 and 2 go to the base, which checks isPrimary; the pad's own keys act only on the
        /// primary release, and unlisted keys are ignored.
        /// </summary>
        public override void onKeyUp( int key, bool isPrimary )
        {
            switch (key)
            {
                case 1:
                case 2:
                    {
                        base.onKeyUp( key, isPrimary );
                    }
                    break;
                case 3: { if (isPrimary) { onClickTestButton(); } } break;
                case 4: { if (isPrimary) { onClickSaveButton(); } } break;
                case 10: { if (isPrimary) { onClickSlot( 1 ); } } break;
                case 11: { if (isPrimary) { onClickSlot( 2 ); } } break;
                case 12: { if (isPrimary) { onClickSlot( 3 ); } } break;
            }
        }

        #region triggered events

        /// <summary>
        /// Empty hooks for subclasses; the pad itself does nothing on test, save or slot keys.
        /// </summary>
        protected virtual void onClickTestButton()
        {
		}
        protected virtual void onClickSaveButton()
        {
		}
        protected virtual void onClickSlot( int slot )
        {
		}

        #endregion

        #region Data

        /// <summary>
        /// Colour pad layout: adds the test, save and three slot areas to the base popup elements.
        /// </summary>
        protected new class Data : CPopup.Data
        {
            #region Constructor

            public Data( System.Xml.XmlReader xml )
                : base(xml) 
            { }

            #endregion

            #region Properties

            public CPopupClickAreaData ClickTestButtonData { get; private set; }
            public CPopupClickAreaData ClickSaveButtonData { get; private set; }

            public CPopupClickAreaData ClickSlot1Data { get; private set; }
            public CPopupClickAreaData ClickSlot2Data { get; private set; }
            public CPopupClickAreaData ClickSlot3Data { get; private set; }

            #endregion

            #region IO

			/// <summary>
			/// Receives one subtree per element the base did not recognise; its first Read lands on
			/// that element, so the switch matches it directly, and anything still unknown is
			/// passed down to the base hook, which ignores it.
			/// </summary>
			protected override void LoadDataAdditions( System.Xml.XmlReader xml )
			{
				while (xml.Read())
				{
					if (xml.NodeType == System.Xml.XmlNodeType.Element)
					{
                        string nodeName = xml.Name;

                        switch (nodeName)
                        {
                            case "click_test":
                                ClickTestButtonData = new CPopupClickAreaData( xml );
                                break;

                            case "click_save":
                                ClickSaveButtonData = new CPopupClickAreaData( xml );
                                break;


                            case "click_slot1":
								ClickSlot1Data = new CPopupClickAreaData( xml );
								break;

							case "click_slot2":
								ClickSlot2Data = new CPopupClickAreaData( xml );
								break;

							case "click_slot3":
								ClickSlot3Data = new CPopupClickAreaData( xml );
								break;
							
							default:
								using (System.Xml.XmlReader subTree = xml.ReadSubtree())
								{
									base.LoadDataAdditions( subTree );
								}
								break;
						}
					}
				}
			}

            #endregion
		}
        #endregion
	}

    /*-----------------------------------------------------------------------------------------*/

    public class CColorPickerPopup : CPopup
	{
        #region Members

        /// <summary>
        /// Picker layout, hiding CPopup.data inside this class.
        /// </summary>
        protected static new CColorPickerPopup.Data data;
        private static CColorPickerPopup item;

        private CPopupClickArea clickColorPad;

        private CIconVector myColorRing;        //Using CIconVector
        private CIconVector myColorPreview;     //Using CIconVector
        private CIconVector myColorPreview2;
        private CIconVector myColorPreview3;

        /// <summary>
        /// True between a left button press and release on the ring; MouseMove recolours previews
        /// only while it is set.
        /// </summary>
        private bool myPickerActive = false;
        /// <summary>
        /// Never changed here, so every colour computed by the picker is opaque.
        /// </summary>
        private byte color_alpha = 255;
        private byte color_red = 0;
        private byte color_green = 0;
        private byte color_blue = 0;

        #endregion

        #region Singleton

		public static CColorPickerPopup Item
		{
			get
			{
				if (item == null)
				{
					item = new CColorPickerPopup();
				}
				return item;
			}
		}

		#endregion

        #region Properties

        protected CPopupClickArea ClickColorPad
        {
            get { return clickColorPad; }
            private set { clickColorPad = value; }
        }
        /// <summary>
        /// The colour setters only store a component; the previews change only through ring mouse
        /// events.
        /// </summary>
        public byte ColorRed
        {
            get { return color_red; }
            set { color_red = value; }
        }
        public byte ColorGreen
        {
            get { return color_green; }
            set { color_green = value; }
        }
        public byte ColorBlue
        {
            get { return color_blue; }
            set { color_blue = value; }
        }
        
        #endregion

        #region Constructors

		public CColorPickerPopup()
            : base()
        { }

		public static new void LoadDesignData( System.Xml.XmlReader xml )
		{
			if (data == null)
			{
				data = new Data( xml );
			}

			if (CPopup.data == null)
			{
				CPopup.data = data;
			}
		}

		#endregion

		/// <summary>
		/// Builds the ring and three preview shapes from the picker layout, wires the ring's mouse
		/// events and adds a colour pad button with id 3. Nothing is added when the picker layout
		/// was never loaded.
		/// </summary>
		public override void Run( System.Windows.Controls.Panel display )
		{
			base.Run( display );

			if (data != null)
			{
				myColorRing = new CIconVector( data.ColorRingData );
                myColorRing.run( this);
                myColorRing.MouseMove += new MouseEventHandler( onColorRing_MouseMove );
                myColorRing.MouseLeftButtonDown += new MouseButtonEventHandler( onColorRing_MouseLeftButtonDown );
                myColorRing.MouseLeftButtonUp += new MouseButtonEventHandler( onColorRing_MouseLeftButtonUp );

                myColorPreview = new CIconVector( data.ColorPreviewData );
                myColorPreview.runShape( this, data.ColorPreviewData);

                myColorPreview2 = new CIconVector( data.ColorPreview2Data );
                myColorPreview2.runShape( this, data.ColorPreview2Data );

                myColorPreview3 = new CIconVector( data.ColorPreview3Data );
                myColorPreview3.runShape( this, data.ColorPreview3Data );

                clickColorPad = CPopupClickArea.create( this, data.ClickColorPadData, this, 3 );
            }
		}

		/// <summary>
		///     Displays popup on current display
		/// </summary>
		public void Show( string title, object test, Action<PopupResult> onFinish )
		{
			base.Show( title, onFinish );
		}
		/// <summary>
		///     Displays popup on current display with 'defined' owner
		/// </summary>
		/// <param name="owner">
		///     Owner is a canvas to which a mark should be applied  
		///     when popup is shown and to which the mark should be removed once popup is hidden
		/// </param>
		public void Show( string title, string text, Action<PopupResult> onFinish , IMarkableCanvas owner )
		{
			this.Owner = owner;
			Show( title, text, onFinish );
		}

		/// <summary>
		/// Besides OK and Cancel only id 3 acts; id 4 is accepted and ignored.
		/// </summary>
		public override void onKeyUp( int key, bool isPrimary )
		{
			switch (key)
			{
				case 1:
				case 2:
					{
						base.onKeyUp( key, isPrimary );
					}
					break;
                case 3: { if (isPrimary) { onClickColorPad(); } } break;
                case 4: break;
			}
		}

        #region triggered events

        /// <summary>
        /// Opens the shared colour pad singleton, on whatever display it was last run with and
        /// without an owner; its results come back through onFinishColorPad.
        /// </summary>
        protected virtual void onClickColorPad()
        {
            CColorPadPopup.Item.Show( "Test", null, onFinishColorPad, null );
        }

        /// <summary>
        /// Leaves the pad open on Update and hides it on OK, Cancel or None.
        /// </summary>
        private void onFinishColorPad( CPopup.PopupResult _result )
        {
            switch (_result)
            {
                case PopupResult.OK: break;
                case PopupResult.Cancel: break;
                case PopupResult.Update: break;
            }

            if (_result != CPopup.PopupResult.Update)
            {
                CColorPadPopup.Item.Hide();
            }
        }

        public void onColorRing_MouseLeftButtonDown( object sender, MouseEventArgs e)
        {
                myPickerActive = true;
        }

        /// <summary>
        /// Release ends the drag and commits the colour: it recomputes from the release point
        /// relative to the ring, paints the third preview and reports Update to this popup's
        /// callback without closing it.
        /// </summary>
        public void onColorRing_MouseLeftButtonUp( object sender, MouseEventArgs e )
        {
                myPickerActive = false;
                Point myPoint = e.GetPosition( myColorRing );
                CalculateColor( myPoint );
                myColorPreview3.myShape.SetColor( color_alpha, color_red, color_green, color_blue );
            base.OnUpdate();
        }

        /// <summary>
        /// During a drag, recolours the first two previews live; the third changes only on release.
        /// </summary>
        public void onColorRing_MouseMove( object sender, MouseEventArgs e )
        {
            if (myPickerActive)
            {
                    Point _pt = e.GetPosition( myColorRing );
                    CalculateColor( _pt );
                    myColorPreview.myShape.SetColor( color_alpha, color_red, color_green, color_blue);
                    myColorPreview2.myShape.SetColor( color_alpha, color_red, color_green, color_blue);
            }
        }

        #endregion

        /// <summary>
        /// Maps the point's direction from the ring centre to a hue. Vector.AngleBetween gives a
        /// signed angle in -180..180 degrees from the positive x axis, and adding 180 shifts it to
        /// 0..360; each 60-degree band ramps one channel while the other two stay at 0 or 255. The
        /// angle and channels are also written into the title as a readout.
        /// </summary>
        private void CalculateColor( Point _pnt )
        {
            Point _center = new Point( myColorRing.Width / 2, myColorRing.Height / 2 );
            Vector _zero = new Vector( 100, 0 );
            Vector _center2point = new Vector( _pnt.X - _center.X, _pnt.Y - _center.Y );
            // With WPF's downward y axis, a point straight above the centre gives -90 + 180 = 90,
            // pure red; straight right gives 0 + 180 = 180, in the 150 to 210 band.
            double _angle = Vector.AngleBetween( _zero, _center2point ) + 180; 
            this.Title._text = _angle.ToString( "0.0" );

            // Example: angle 60 gives red 255, green 0 and blue 255 - CalcColor(30) = 255 - 127 =
            // 128.
            if      ((_angle >=  30) && (_angle <  90))
            {
                color_red   = 255;
                color_green = (byte)(  0                          );
                color_blue  = (byte)(255 - CalcColor( _angle -  30 ));
            }
            else if ((_angle >=  90) && (_angle < 150)) {
                color_red   = 255;
                color_green = (byte)(CalcColor( _angle -  90 )    );
                color_blue  = (byte)(  0                          );
            }
            else if ((_angle >= 150) && (_angle < 210)) {
                // At angle 180, red is 255 - CalcColor(30) = 128 and green is 255.
                color_red   = (byte)(255 - CalcColor( _angle - 150 ));
                color_green = (byte)(255                          );
                color_blue  = (byte)(  0                          );
            }
            else if ((_angle >= 210) && (_angle < 270)) {
                color_red   = (byte)(  0                          );
                color_green = (byte)(255                          );
                color_blue  = (byte)(CalcColor( _angle - 210 )    );
            }
            else if ((_angle >= 270) && (_angle < 330)) {
                color_red   = (byte)(  0                          );
                color_green = (byte)(255 - CalcColor( _angle - 270 ));
                color_blue  = (byte)(255                          );
            }
            else if ((_angle >= 330) && (_angle < 360)) {
                color_red   = (byte)(CalcColor( _angle - 330 )    );
                color_green = (byte)(  0                          );
                color_blue  = (byte)(255                          );
            }
            else if ((_angle >=   0) && (_angle <  30)) {
                // Continues the 330 to 360 ramp: adding 30 maps 0..30 to 30..60, so red keeps
                // rising toward 255 across 0 degrees.
                color_red   = (byte)(CalcColor( _angle +  30 )    );
                color_green = (byte)(  0                          );
                color_blue  = (byte)(255                          );
            }

            this.Title._text = Title._text + "  R=" + color_red.ToString() + "  G=" + color_green.ToString() + "  B=" + color_blue.ToString();
        }

        /// <summary>
        /// Scales an offset of 0..60 degrees within a band to 0..255; the cast truncates, so 30
        /// gives 127.5 and becomes 127.
        /// </summary>
        private byte CalcColor( double val )
		{
			return (byte)(255 * val / 60); 
		}

        #region Data

        /// <summary>
        /// Picker layout: colour pad button, ring icon and three preview shapes.
        /// </summary>
        protected new class Data : CPopup.Data
        {
            #region Constructor

            public Data( System.Xml.XmlReader xml )
           : base( xml )
            { }

            #endregion

            #region Properties

            public CPopupClickAreaData ClickColorPadData { get; private set; }

            public CIconVectorData ColorRingData { get; private set; }

            public CIconVectorShapeData ColorPreviewData { get; private set; }
            public CIconVectorShapeData ColorPreview2Data { get; private set; }
            public CIconVectorShapeData ColorPreview3Data { get; private set; }

            #endregion

            #region IO

            /// <summary>
            /// Matches elements the base skipped and passes anything else on to the base hook,
            /// which ignores it.
            /// </summary>
            protected override void LoadDataAdditions( System.Xml.XmlReader xml )
            {
                while (xml.Read())
                {
                    if (xml.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        string nodeName = xml.Name;

                        switch (nodeName)
                        {
                            case "click_pad":
                                ClickColorPadData = new CPopupClickAreaData( xml );
                                break;

                            case "ring":
                                ColorRingData = new CIconVectorData( xml );
                                break;

                            case "preview1":
                                ColorPreviewData = new CIconVectorShapeData( xml );
                                break;
                            case "preview2":
                                ColorPreview2Data = new CIconVectorShapeData( xml );
                                break;
                            case "preview3":
                                ColorPreview3Data = new CIconVectorShapeData( xml );
                                break;

                            default:
                                using (System.Xml.XmlReader subTree = xml.ReadSubtree())
                                {
                                    base.LoadDataAdditions( subTree );
                                }
                                break;
                        }
                    }
                }
            }

            #endregion
        }
        #endregion

    }

	/*-----------------------------------------------------------------------------------------*/

    public class CTextPopup : CPopup
	{
        #region Members

        /// <summary>
        /// Text popup layout hiding CPopup.data; Run reads it directly, so
        /// CTextPopup.LoadDesignData must run before Run.
        /// </summary>
        protected static new CTextPopup.Data data;

		private CPopupClickArea clickNext;
		private CPopupClickArea clickPrevious;

        /// <summary>
        /// View holding the text, created by CreateDocument during Run.
        /// </summary>
        private UI.Panel.CFlowDocumentView document;

        /// <summary>
        /// ScrollViewer found inside the document once it has loaded; null until then, and the Next
        /// and Previous handlers need it.
        /// </summary>
        private System.Windows.Controls.ScrollViewer scroller;
        /// <summary>
        /// Scroll target moved by one line height per Next or Previous press, starting at the
        /// document's top page padding.
        /// </summary>
        private double verticalPosition;

		#endregion

        #region Properties

        protected CPopupClickArea ClickNext
        {
            get { return clickNext; }
            private set { clickNext = value; }
        }
        protected CPopupClickArea ClickPrevious
        {
            get { return clickPrevious; }
            private set { clickPrevious = value; }
        }

        protected virtual UI.Panel.CFlowDocumentView Document
        {
            get { return document; }
            set { document = value; }
        }

        /// <summary>
        /// When true, Next and Previous start disabled and are enabled only once the loaded
        /// document turns out to be scrollable.
        /// </summary>
        protected bool CalculateScrollButtonsVisibility 
        {
            get;
            set;
        }

        protected System.Windows.Controls.ScrollViewer Scroller
        {
            get { return scroller; }
            set { scroller = value; }
        }
        protected double VerticalPosition
        {
            get { return verticalPosition; }
            set { verticalPosition = value; }
        }

        #endregion

        #region Constructors

		/// <summary>
		/// Default: no cancel button, and scroll buttons shown only when the text needs them.
		/// </summary>
		public CTextPopup() : this( false, true )
		{ }
        public CTextPopup( bool secondButton, bool calculateScrollButtonsVisibility )
            : base()
        {
            this.SecondButton = secondButton;
            this.CalculateScrollButtonsVisibility = calculateScrollButtonsVisibility;
		}

        public static new void LoadDesignData( System.Xml.XmlReader xml )
		{
			if (data == null)
			{
				data = new Data( xml );
			}

			if (CPopup.data == null)
			{
				CPopup.data = data;
			} 
		}

        #endregion

        /// <summary>
        /// Adds Next and Previous areas with ids 3 and 4 after the base layout, then creates the
        /// document view and hooks its load and layout events.
        /// </summary>
        public override void Run( System.Windows.Controls.Panel display )
		{
			base.Run( display );

            clickNext		= CPopupClickArea.create( this, data.ClickNextData, this, 3 );
            clickPrevious	= CPopupClickArea.create( this, data.ClickPreviousData, this, 4 );
            if (CalculateScrollButtonsVisibility)
            {
                clickNext.Disable();
                clickPrevious.Disable();
            }

            CreateDocument();

            // Scrolling cannot be set up yet because the view's inner ScrollViewer exists only
            // after it has loaded.
            Document.Loaded += OnDocumentLoaded;
            Document.LayoutUpdated += OnLayoutUpdated;
		}
        
        #region Show/Hide

		/// <summary>
		/// Shows first, then sets the text; a failure setting the text is logged on its own so the
		/// popup still appears.
		/// </summary>
		public void Show( string title, string text, Action<PopupResult> onFinish )
		{
            base.Show( title, onFinish );

			try
			{
				PrepareText( text );
			}
			catch (System.Exception _ex)
			{
				CLog.logError( GetType().FullName, _ex );
			}
		}
		/// <summary>
		///     Displays popup on current display with 'defined' owner
		/// </summary>
		/// <param name="owner">
		///     Owner is a canvas to which a mark should be applied  
		///     when popup is shown and to which the mark should be removed once popup is hidden
		/// </param>
		public void Show( string title, string text, Action<PopupResult> onFinish , IMarkableCanvas owner )
		{
			this.Owner = owner;
			Show( title, text, onFinish );
		}

		/// <summary>
		/// Virtual so subclasses can supply a different view; PrepareText, the scroll handlers and
		/// Run all go through Document.
		/// </summary>
		protected virtual void CreateDocument()
		{
            Document = new UI.Panel.CFlowDocumentView( data.DocumentData, this );
		}
		
        #endregion

		#region Text Handling

		protected void PrepareText( string text )
		{
            Document.Body.Text = text;
		}

		#endregion
		
		#region Events

		/// <summary>
		/// Ids 3 and 4 scroll by one line on the primary release; 1 and 2 go to the base.
		/// </summary>
		public override void onKeyUp( int key, bool isPrimary )
		{
			switch (key)
			{
				case 1:
				case 2:
					{
						base.onKeyUp( key, isPrimary );
					}
					break;
				case 3:
                    {
                        if (isPrimary)
                        {
                            onNext();
                        }
                    }
					break;
				case 4:
                    {
                        if (isPrimary)
                        {
                            onPrevious();
                        }
                    }
                    break;
			}
		}

		#endregion

        #region triggered events

        /// <summary>
        /// Example: line height 20 and a position of 10 scroll to 30. Needs the scroller found in
        /// OnDocumentLoaded, which is null before that.
        /// </summary>
        private void onNext()
		{
            scroller.ScrollToVerticalOffset( verticalPosition += Document.Document.LineHeight );
        }
        private void onPrevious()
        {
            scroller.ScrollToVerticalOffset( verticalPosition -= Document.Document.LineHeight );
		}

        /// <summary>
        /// Once the view has loaded, finds its ScrollViewer, resets the scroll target to the top
        /// page padding and listens for scrolling. Both buttons are re-enabled only when content is
        /// longer than the view: with ScrollableHeight 0, offset 0 is not below it and they stay
        /// disabled.
        /// </summary>
        private void OnDocumentLoaded( object sender, RoutedEventArgs args )
        {
            if (CalculateScrollButtonsVisibility)
            {
                clickNext.Disable();
                clickPrevious.Disable();
            }

            scroller = Document.GetVisualChild<System.Windows.Controls.ScrollViewer>();
            
            if (scroller != null)
            {
                verticalPosition = Document.Document.PagePadding.Top;
                scroller.ScrollChanged += OnScrollChanged;

                if (CalculateScrollButtonsVisibility && scroller.VerticalOffset < scroller.ScrollableHeight)
                {
                    clickNext.Enable();
                    clickPrevious.Enable();
                }
            }
        }
        /// <summary>
        /// Layout and scroll changes both refresh the end-of-range flags on the buttons.
        /// </summary>
        private void OnLayoutUpdated( object sender, EventArgs args )
        {
            AdjustScrollButtons();
        }
        private void OnScrollChanged( object sender, System.Windows.Controls.ScrollChangedEventArgs args )
        {
            AdjustScrollButtons();
        }

        /// <summary>
        /// Sets the Next flag when the view is at or past the bottom and the Previous flag when at
        /// the top; does nothing until the scroller is found. Content that fits sets both, since
        /// offset 0 equals ScrollableHeight 0.
        /// </summary>
        private void AdjustScrollButtons()
        {
            if (scroller != null)
            {
                clickNext._secState = scroller.VerticalOffset >= scroller.ScrollableHeight;
                clickPrevious._secState = scroller.VerticalOffset <= 0;
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// Text popup layout: document view data plus Next and Previous areas.
        /// </summary>
        protected new class Data : CPopup.Data
		{
            #region Constructor

			public Data( System.Xml.XmlReader xml )
                : base( xml )
            { }

            #endregion

			#region Properties

            public dalnetix.UI.Panel.CFlowDocumentView.Data DocumentData { get; protected set; }

            public CPopupClickAreaData  ClickNextData { get; private set; }
			public CPopupClickAreaData  ClickPreviousData { get; private set; }

			#endregion
			
			#region IO
			
			/// <summary>
			/// Matches elements the base skipped; only the first document element is parsed, from
			/// its own subtree, and later ones are skipped. Unknown elements go on to the base
			/// hook, which ignores them.
			/// </summary>
			protected override void LoadDataAdditions( System.Xml.XmlReader xml )
			{
				while (xml.Read())
				{
					if (xml.NodeType == System.Xml.XmlNodeType.Element)
					{
						string nodeName = xml.Name;
						switch (nodeName)
						{
							case "document":
                                if (DocumentData == null)
                                {
                                    using (System.Xml.XmlReader subTree = xml.ReadSubtree())
                                    {
                                        DocumentData = new dalnetix.UI.Panel.CFlowDocumentView.Data( subTree );
                                    }
                                }
								break;

							case "click_next":
								ClickNextData = new CPopupClickAreaData( xml );
								break;
							case "click_prev":
								ClickPreviousData = new CPopupClickAreaData( xml );
								break;

							default:
								using (System.Xml.XmlReader subTree = xml.ReadSubtree())
								{
									base.LoadDataAdditions( subTree );
								}
								break;
						}
					}
				}
			}
			
			#endregion
		}

        #endregion
	}

    /*-----------------------------------------------------------------------------------------*/
}
