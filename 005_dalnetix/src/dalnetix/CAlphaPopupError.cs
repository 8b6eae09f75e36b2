/*
 * A single shared error popup: loadDesign reads its layout, title, OK area and body text slots
 * from XML, run builds them on a full-size transparent canvas, and show puts it on the display
 * canvas with a title and body. The translated body is capped at 1000 characters and measured in
 * chunks of up to 80 characters, alternating between the first two body texts, with each chunk's
 * end offset recorded in sliceList. When measuring ends, showPage writes each recorded slice into
 * the body text of the same index. A primary key 1 release calls the confirm callback, and hide
 * takes the popup off the display and drops that callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml;
using System.Windows.Threading;

namespace dalnetix
{
    public class CAlphaPopupError : Canvas, IPopupBase
    {       
        /// <summary>
        /// Created on first access of _item; the private constructor leaves no other way to build
        /// one.
        /// </summary>
        private static CAlphaPopupError myItem;

        public static CAlphaPopupError _item
        {
            get 
            {
                if (myItem == null) 
                {
                    myItem = new CAlphaPopupError();                  
                }
                return myItem;
            }
        }

        /// <summary>
        /// Position and size of the visible box (baseCanvas) inside the full-size popup.
        /// </summary>
        private int myTop = 0;
        private int myLeft = 0;
        private int myWidth = 0;
        private int myHeight = 0;
        private string myBgIcon = "";

        Canvas baseCanvas;
        CIconVector bgIcon;

        CPopupClickAreaData clickOkData;
        CPopupClickArea clickOk;

        CTextData titleData;
        CText myTitle;

        /// <summary>
        /// myBodyListData comes from loadDesign and myBodyList is built from it in run, in the same
        /// order; sliceList holds the start offsets of body slices plus the final end offset.
        /// </summary>
        List<CTextData> myBodyListData;
        List<CText> myBodyList;
        List<int> sliceList;
        Canvas displayCanvas;

        /// <summary>
        /// bodyPos is the offset in bodyValue just past the last measured slice; bodyCase is the
        /// index (0 or 1) of the body text that measured it.
        /// </summary>
        int bodyPos = 0;
        int bodyCase = 0;
        String bodyValue = "";

        public delegate void dlgOnConfirm();
        dlgOnConfirm myOnConfirm;

        private CAlphaPopupError()
        {
            myBodyListData = new List<CTextData>();
            myBodyList = new List<CText>();
            sliceList = new List<int>();
        }

        /// <summary>
        /// int.Parse fails on a missing layout attribute, so the error is logged and the child
        /// elements are not read. Each body element adds to myBodyListData, which is not cleared
        /// here.
        /// </summary>
        public void loadDesign(XmlReader _xml)
        {
            try
            {
                myTop = int.Parse(_xml.GetAttribute("top"));
                myLeft = int.Parse(_xml.GetAttribute("left"));
                myWidth = int.Parse(_xml.GetAttribute("width"));
                myHeight = int.Parse(_xml.GetAttribute("height"));
                myBgIcon = _xml.GetAttribute("ico");

                if (_xml.IsEmptyElement)
                    return;
                string attributeName = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == attributeName)
                        break;

                    if (_xml.NodeType != XmlNodeType.Element)
                        continue;
                    switch (_xml.Name)
                    {
                        case "title":
                            titleData = new CTextData(_xml);
                            break;
                        case "click_ok":
                            clickOkData = new CPopupClickAreaData(_xml);
                            break;
                        case "body":
                            CTextData item = new CTextData(_xml);
                            myBodyListData.Add(item);
                            break;
                    }
                }
            }
            catch (Exception e)
            { 
                CLog.logError(e.ToString()); 
            }
        }

        internal void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
        { 
            try
            {
                displayCanvas = _displayCanvas;

                // The popup itself spans the whole base area at 0,0 with a transparent background,
                // while baseCanvas holds the visible box at its own position.
                Width = _baseWidth;
                Height = _baseHeight;

                SetValue(Canvas.TopProperty, 0.0);
                SetValue(Canvas.LeftProperty, 0.0);

                Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));

                baseCanvas = new Canvas();
                baseCanvas.Width = myWidth;
                baseCanvas.Height = myHeight;
                baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
                baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);

                bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);

                myTitle = CText.create(titleData, baseCanvas);

                foreach (CTextData data in myBodyListData)
                {
                    CText text = CText.create(data, baseCanvas);
                    myBodyList.Add(text);
                }

                // The click area gets the popup itself as its owner.
                clickOk = CPopupClickArea.create(this, clickOkData, baseCanvas, 1);

                Children.Add(baseCanvas);

                MouseLeftButtonDown += new MouseButtonEventHandler(this_MouseLeftButtonDown);
                MouseLeftButtonUp += new MouseButtonEventHandler(this_MouseLeftButtonUp);
                MouseLeave += new MouseEventHandler(this_MouseLeave);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Must follow run, since the title and body texts are created there; without a display
        /// canvas nothing happens.
        /// </summary>
        public void show(String _title, String _body, dlgOnConfirm _onConfirm)
        {
            try
            {
                myOnConfirm = _onConfirm;
                if (displayCanvas != null)
                {
                    if (!displayCanvas.Children.Contains(this))
                        displayCanvas.Children.Add(this);
                    myTitle._text = _title;
                    sliceList.Clear();
                    String body = CTranslate.translate(_body);

                    // Example: a 2500-character translated body keeps only its first 1000
                    // characters.
                    if (body.Length <= 1000)
                        bodyValue = body;
                    else
                        bodyValue = body.Substring(0, 1000);

                    bodyPos = 0;
                    bodyCase = 0;
                    sliceList.Add(0);

                    // Measuring, and so the later showPage, only starts when there are at least
                    // two body texts; the popup is made visible before measuring finishes.
                    if (myBodyList.Count > 1)
                    {
                        myBodyList[0].setMultilineText(bodyValue.Substring(0, Math.Min(80, bodyValue.Length)), onSliceComplete);
                    }
                    Visibility = Visibility.Visible;
                }
            }
            catch (Exception e)
            { 
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Finds the returned text in the rest of the body and moves bodyPos past it. Example: for
        /// a 150-character body, a 72-character first return gives slices [0, 72], body text 1 then
        /// measures characters 72 to 149, and a 78-character return gives [0, 72, 150] and ends. An
        /// empty return also ends measuring.
        /// </summary>
        private void onSliceComplete(String _text)
        {
            try
            {
                bool isComplete = true;

                if (_text.Length > 0)
                {
                    int index = bodyValue.Substring(bodyPos).IndexOf(_text);
                    bodyPos += index + _text.Length;
                    sliceList.Add(bodyPos);

                    if (bodyPos < bodyValue.Length)
                    {
                        isComplete = false;
                        // Toggles between 0 and 1, so only the first two body texts are used for
                        // measuring.
                        bodyCase = Math.Abs(bodyCase - 1);
                        myBodyList[bodyCase].setMultilineText(bodyValue.Substring(bodyPos, Math.Min(80, bodyValue.Length - bodyPos)), onSliceComplete);
                    }
                }

                if (isComplete)
                    showPage();
            }
            catch (Exception e)
            { 
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Body text i gets the characters between sliceList[i] and sliceList[i + 1]; texts with no
        /// such pair are set to empty. The null callback keeps this from starting another measuring
        /// round.
        /// </summary>
        private void showPage()
        {
            try
            {
                for (int i = 0; i < myBodyList.Count; i++)
                {
                    String text = "";

                    if (i < sliceList.Count - 1)
                    {
                        text = bodyValue.Substring(sliceList[i], sliceList[i + 1] - sliceList[i]);
                    }
                    myBodyList[i].setMultilineText(text, null);
                }
            }
            catch (Exception e)
            { 
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Clears the slices and callback so a later show starts fresh.
        /// </summary>
        public void hide()
        {
            try
            {
                Visibility = Visibility.Hidden;
                sliceList.Clear();
                myOnConfirm = null;
                if (displayCanvas != null)
                {
                    if (displayCanvas.Children.Contains(this))
                        displayCanvas.Children.Remove(this);
                }
            }
            catch (Exception e)
            { 
                CLog.logError(e.ToString());
            }
        }

        private void onOk()
        {
            if (myOnConfirm != null)
            {
                myOnConfirm();
            }
        }

        // Input implementation
        public void onKeyDown(int _key, bool _isPrimary) { } //nothing to do here...

        /// <summary>
        /// The popup does not hide itself here; the confirm callback decides what happens next.
        /// </summary>
        public void onKeyUp(int _key, bool _isPrimary)
        {
            if (_isPrimary)
            {
                switch (_key)
                {
                    case 1:
                        onOk();
                        break;
                }
            }
        }
        
        // UI Events implementation	
        private void this_MouseLeftButtonDown(object sender, MouseEventArgs e) { }

        private void this_MouseLeftButtonUp(object sender, MouseEventArgs e) { }

        private void this_MouseLeave(object sender, EventArgs e) { }
    }
}
