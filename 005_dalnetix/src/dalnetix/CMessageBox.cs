/*
 * Shows one shared popup message box with a title, a body split across several text elements, and
 * OK and escape buttons. The calls go in order: onDesignData reads the layout from XML, run builds
 * the visual tree, show fills it in and attaches it to the display canvas, and hide detaches it.
 * The body is measured in chunks: CText.setMultilineText reports back through onSliceComplete, and
 * showPage then hands each element its slice. The click areas report releases through onKeyUp with
 * keys 1 and 2, which call the caller's delegate with true or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Input;

namespace dalnetix
{
    public class CMessageBox : Canvas, IPopupBase
    {
        //#region member variables
        private static CMessageBox myItem;

        /// <summary>
        /// Position and size of the inner box inside the full-size overlay, read from the top,
        /// left, width and height attributes.
        /// </summary>
        public int myTop = 0;
        public int myLeft = 0;
        public int myWidth = 0;
        public int myHeight = 0;

        Canvas baseCanvas;

        public string myBgIcon = "";

        CIconVector bgIcon;

        CPopupClickAreaData clickOkData;
        CPopupClickArea clickOk;
        CPopupClickAreaData clickEscData;
        CPopupClickArea clickEsc;

        CTextData titleData;
        CText myTitle;

        List<CTextData> myBodyListData;
        List<CText> myBodyList;
        /// <summary>
        /// Character offsets into bodyValue where measured slices start and end; entries k and k+1
        /// bound the text for body element k.
        /// </summary>
        List<int> sliceList;

        Canvas displayCanvas;
        /// <summary>
        /// Offset in bodyValue up to which text has been measured; bodyCase is the index, 0 or 1,
        /// of the body element measuring the current chunk.
        /// </summary>
        int bodyPos;
        int bodyCase;
        string bodyValue;

        public delegate void dlgOnConfirm(bool _ok);
        /// <summary>
        /// Set by show and cleared by hide, so clicks after hide reach no caller.
        /// </summary>
        dlgOnConfirm myOnConfirm;
        //#endregion
        //#region singleton factory
        public static CMessageBox _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CMessageBox();
                }
                return myItem;
            }
        }
        //#endregion
        //#region constructor
        public CMessageBox()
        {
            myBodyListData = new List<CTextData>();
            myBodyList = new List<CText>();
            sliceList = new List<int>();
        }
        //#endregion
        //#region public methods
        public void onDesignData(XmlReader _xml)
        {
            // A missing or non-numeric size attribute makes int.Parse throw; the error is logged
            // and none of the child elements are read.
            try
            {
                myTop = int.Parse(_xml.GetAttribute("top"));
                myLeft = int.Parse(_xml.GetAttribute("left"));
                myWidth = int.Parse(_xml.GetAttribute("width"));
                myHeight = int.Parse(_xml.GetAttribute("height"));
                myBgIcon = _xml.GetAttribute("ico");

                if (!_xml.IsEmptyElement)
                {
                    string _root = _xml.Name;
                    // Reads up to the closing tag of the element the reader started on; body
                    // elements are kept in document order, which is the order their slices are
                    // filled.
                    while (_xml.Read())
                    {
                        if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == _root))
                        {
                            break;
                        }

                        switch (_xml.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (_xml.Name)
                                {
                                    case "title":
                                        titleData = new CTextData(_xml);
                                        break;
                                    case "click_ok":
                                        clickOkData = new CPopupClickAreaData(_xml);
                                        break;
                                    case "click_esc":
                                        clickEscData = new CPopupClickAreaData(_xml);
                                        break;
                                    case "body":
                                        CTextData _t = new CTextData(_xml);
                                        myBodyListData.Add(_t);
                                        break;
                                    default:
                                        break;
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }

            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
        {
            try
            {
                // Must follow onDesignData, which supplies sizes, icon and text data, and precede
                // show, which needs displayCanvas and the created texts.
                displayCanvas = _displayCanvas;
                this.Width = _baseWidth;
                this.Height = _baseHeight;
                this.SetValue(Canvas.TopProperty, (double)0);
                this.SetValue(Canvas.LeftProperty, (double)0);
                // A fully transparent brush, unlike no background, lets the full-size overlay take
                // hit tests, so clicks outside the box land on it.
                this.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

                baseCanvas = new Canvas();
                baseCanvas.Width = this.myWidth;
                baseCanvas.Height = this.myHeight;
                baseCanvas.SetValue(Canvas.TopProperty, (double)this.myTop);
                baseCanvas.SetValue(Canvas.LeftProperty, (double)this.myLeft);
                bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);
                myTitle = CText.create(titleData, baseCanvas);
                foreach (CTextData _tData in myBodyListData)
                {
                    CText _text = CText.create(_tData, baseCanvas);
                    myBodyList.Add(_text);
                }
                // onKeyUp maps keys 1 and 2 to OK and abort; create returns null when the XML had
                // no matching element, so either button can be absent.
                clickOk = CPopupClickArea.create(this, clickOkData, baseCanvas, 1);
                clickEsc = CPopupClickArea.create(this, clickEscData, baseCanvas, 2);

                this.Children.Add(baseCanvas);

                this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this_MouseLeftButtonDown);
                this.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this_MouseLeftButtonUp);
                this.MouseLeave += new MouseEventHandler(this_MouseLeave);
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }

        }

        public void show(string _title, string _body, dlgOnConfirm _onConfirm, bool _hasEscape)
        {
            try
            {
                myOnConfirm = _onConfirm;
                // Without a prior run there is no display canvas, and the call only stores the
                // callback.
                if (displayCanvas != null)
                {
                    if (!displayCanvas.Children.Contains(this))
                        displayCanvas.Children.Add(this);

                    myTitle._text = _title;

                    sliceList.Clear();
                    string _body1 = CTranslate.translate(_body);
                    // The translated body is capped at 1000 characters, which bounds the number of
                    // measuring rounds.
                    if (_body1.Length <= 1000)
                    {
                        bodyValue = _body1;
                    }
                    else
                    {
                        bodyValue = _body1.Substring(0, 1000);
                    }
                    bodyPos = 0;
                    bodyCase = 0;

                    // Measuring starts at offset 0 in the first body element, 80 characters at a
                    // time; with fewer than two body elements nothing is measured, showPage is not
                    // reached and the body texts are not updated by this call.
                    sliceList.Add(0);
                    if (myBodyList.Count > 1)
                    {
                        myBodyList[0].setMultilineText(bodyValue.Substring(0, Math.Min(80, bodyValue.Length)), onSliceComplete);
                    }

                    this.Visibility = Visibility.Visible;
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        /// <summary>
        /// The reported text is searched for in the unmeasured rest, and the boundary moves past
        /// it. Example, 150 characters: element 0 gets 0 to 80 and reports 60, giving boundaries
        /// 0,60; element 1 gets 60 to 140 and reports 70, giving 0,60,130; element 0 gets the last
        /// 20, reports them, and 150 ends measuring.
        /// </summary>
        public void onSliceComplete(string _text)
        {
            try
            {
                bool _isComplete = true;

                if (_text.Length > 0)
                {
                    int _index = bodyValue.Substring(bodyPos).IndexOf(_text);
                    bodyPos = bodyPos + _index + _text.Length;
                    sliceList.Add(bodyPos);

                    if (bodyPos < bodyValue.Length)
                    {
                        _isComplete = false;
                        // Toggles between 0 and 1, so only the first two body elements measure,
                        // taking turns on successive chunks.
                        bodyCase = Math.Abs(bodyCase - 1);
                        myBodyList[bodyCase].setMultilineText(bodyValue.Substring(bodyPos, Math.Min(80, bodyValue.Length - bodyPos)), onSliceComplete);
                    }
                }
                // An empty report also ends measuring, and text after the last boundary is then
                // not shown.
                if (_isComplete)
                {
                    showPage();
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        private void showPage()
        {
            try
            {
                // Element i gets the text between boundaries i and i+1, and elements past the last
                // boundary are emptied; in the 150-character example, elements 0, 1 and 2 get 0 to
                // 60, 60 to 130 and 130 to 150. Slices beyond the element count are not shown.
                for (int i = 0; i < myBodyList.Count; i++)
                {
                    string _subBody = "";
                    if (i < (sliceList.Count - 1))
                    {
                        _subBody = bodyValue.Substring(sliceList[i], sliceList[i + 1] - sliceList[i]);
                    }

                    myBodyList[i].setMultilineText(_subBody, null);
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        public void hide()
        {
            try
            {
                // Clearing the boundaries and callback makes the next show start fresh, and late
                // clicks no longer reach the old caller.
                this.Visibility = Visibility.Hidden;
                sliceList.Clear();
                myOnConfirm = null;

                if (displayCanvas != null)
                {
                    if (displayCanvas.Children.Contains(this))
                    {
                        displayCanvas.Children.Remove(this);
                    }
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        private void onOk()
        {
            if (myOnConfirm != null)
            {
                myOnConfirm(true);
            }
        }
        private void onAbort()
        {
            if (myOnConfirm != null)
            {
                myOnConfirm(false);
            }
        }

        //#endregion
        //#region interface implementation
        public void onKeyDown(int _key, bool _isPrimary)
        {
        }
        /// <summary>
        /// Click areas call this on release with their key and whether they are in primary state.
        /// Only primary releases of key 1 or 2 reach the callback, and the box does not hide itself
        /// here.
        /// </summary>
        public void onKeyUp(int _key, bool _isPrimary)
        {
            if (_isPrimary)
            {
                switch (_key)
                {
                    case 1: //ok
                        onOk();
                        break;
                    case 2: //esc
                        onAbort();
                        break;
                    default:
                        break;
                }
            }
        }
        //#endregion
        public void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
        }
        public void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
        }
        public void this_MouseLeave(object sender, EventArgs e)
        {
        }
    }
}
