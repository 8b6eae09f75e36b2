/*
 * Draws a scroll bar from a background icon and a mark icon whose length and offset follow a view
 * size, a data size and a position. The constructor reads placement and track geometry from string
 * fields of CPanelScrollData, and run creates both icons. calcSize sets the sizes and the _pos
 * setter moves the mark; both place it through calcMarkPos, which needs the mark icon from run.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace dalnetix
{
    public class CPanelScroll : Canvas
    {

        //#region UI controls and media
        int myLeft;
        int myTop;
        int myWidth;
        int myHeight;

        /// <summary>
        /// Track geometry: the mark starts at scrollTop, scrollHeight is the part of its length
        /// that never scales and scrollRange the part that scales with the visible fraction; all
        /// three stay 0 without a mark icon.
        /// </summary>
        int scrollTop;
        int scrollHeight;
        int scrollRange;

        /// <summary>
        /// markSize is the mark length and markSlide how far its top may move below scrollTop;
        /// posItems is the scroll position in the units of viewSize and dataSize.
        /// </summary>
        int markSize;
        int markSlide;
        int viewSize;
        int dataSize;

        CIconVector icoBg;
        CIconVector icoMark;
        CIconVectorData icoBgData;
        CIconVectorData icoMarkData;

        int posItems;


        public int ScrollRange
        {
            get { return scrollRange; }
            internal set { scrollRange = value; }
        }

        public CPanelScroll(CPanelScrollData _data)
        {
            loadData(_data);
        }

        private void loadData(CPanelScrollData _data)
        {
            try
            {
                // Each field is parsed only when present, so a missing value stays 0.
                if (_data.myLeft != null)
                {
                    myLeft = int.Parse(_data.myLeft);
                }

                if (_data.myTop != null)
                {
                    myTop = int.Parse(_data.myTop);
                }

                if (_data.myWidth != null)
                {
                    myWidth = int.Parse(_data.myWidth);
                }

                if (_data.myHeight != null)
                {
                    myHeight = int.Parse(_data.myHeight);
                }

                this.Width = myWidth;
                this.Height = myHeight;

                this.SetValue(Canvas.LeftProperty, (double)myLeft);
                this.SetValue(Canvas.TopProperty, (double)myTop);

                icoBgData = _data.icoBg;
                icoMarkData = _data.icoMark;

                if (_data.icoMark != null)
                {
                    if (_data.scrollTop != null)
                    {
                        scrollTop = int.Parse(_data.scrollTop);
                    }

                    if (_data.scrollHeight != null)
                    {
                        scrollHeight = int.Parse(_data.scrollHeight);
                    }

                    if (_data.scrollRange != null)
                    {
                        scrollRange = int.Parse(_data.scrollRange);
                    }
                }
            }
            catch (Exception _e)
            {
                CLog.logError(this.GetType().FullName, _e);
            }
        }

        public void run()
        {
            try
            {
                icoBg = CIconVector.create(icoBgData, this);
                icoMark = CIconVector.create(icoMarkData, this);
            }
            catch (Exception _e)
            {
                CLog.logError(this.GetType().FullName, _e);
            }
        }

        public void clear()
        {
            try
            {
                if (icoBg != null)
                {
                    icoBg.clear();
                    icoBg = null;
                }

                if (icoMark != null)
                {
                    icoMark.clear();
                    icoMark = null;
                }
            }
            catch (Exception _e)
            {
                CLog.logError(this.GetType().FullName, _e);
            }
        }
        //#endregion

        //#region public methods
        public void calcSize(int _viewSize, int _dataSize)
        {
            try
            {
                viewSize = _viewSize;
                dataSize = _dataSize;

                // Length is the fixed part plus the scaled part times view/data, and the slide is
                // what remains of the track. Example: scrollHeight 20, scrollRange 200, view 100,
                // data 400 gives 20 + 20000/400 = 70 and a slide of 220 − 70 = 150; multiplying
                // before the integer division keeps the fraction from truncating to 0.
                if (dataSize > viewSize)
                {
                    markSize = scrollHeight + (scrollRange * viewSize) / dataSize;
                    markSlide = scrollHeight + scrollRange - markSize;
                }
                else
                {
                    // All data fits, so the mark fills the whole track and cannot move.
                    markSize = scrollHeight + scrollRange;
                    markSlide = 0;
                }

                calcMarkPos();
            }
            catch (Exception _e)
            {
                CLog.logError(this.GetType().FullName, _e);
            }
        }

        private void calcMarkPos()
        {
            icoMark._height = markSize;

            if (markSlide > 0)
            {
                // The cast to double keeps the fraction of the scrollable distance from
                // truncating; with the example above and position 150 it is 150/300, giving a top
                // of 75, and positions past dataSize − viewSize are clamped to the slide.
                int _top = (int)Math.Round((double)posItems / (dataSize - viewSize) * markSlide);
                if (_top > markSlide)
                {
                    _top = markSlide;
                }

                icoMark.SetValue(Canvas.TopProperty, (double)(scrollTop + _top));
            }
            else
            {
                icoMark.SetValue(Canvas.TopProperty, (double)scrollTop);
            }
        }
        /// <summary>
        /// Setting the position moves the mark at once; this setter has no try, so an exception
        /// from calcMarkPos reaches the caller.
        /// </summary>
        public int _pos
        {
            get
            {
                return posItems;
            }
            set
            {
                posItems = value;
                calcMarkPos();
            }
        }
        //#endregion
    }
}
