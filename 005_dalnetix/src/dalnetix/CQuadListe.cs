/*
 * Shows a scrollable, paged list on a WPF Canvas. show builds a fixed set of row controls,
 * background stripes, navigation buttons and an optional scroll bar from layout data. setDataList
 * then attaches the items and click callbacks. The row count never changes: scrolling only moves
 * dataTopPos, the index of the item in the first row, and scrollTo refills every row from that
 * offset and updates which buttons are active. Row clicks become item indexes before reaching the
 * callbacks, while back and top report sentinel indexes. loadListeDataDefault must run before
 * construction and show before setDataList.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace dalnetix
{
	public class CQuadListe
	{
		/// <summary>
		/// Layout data shared by all instances. Each constructor copies the reference present at
		/// that moment, so reloading later affects only lists created afterwards.
		/// </summary>
		private static CQuadListeData listeDataDefault = null;
		private CQuadListeData listeData;

		/// <summary>
		/// Parses the layout into a fresh object. If this has not run, listeData stays null and
		/// show only logs the resulting exception.
		/// </summary>
		public static void loadListeDataDefault(XmlReader _xml)
		{
			listeDataDefault = new CQuadListeData();
			listeDataDefault.onDesignData(_xml);
		}

		private CSkinItem mySkinItem = null;
		/// <summary>
		/// Background stripes drawn behind the rows, one per configured line.
		/// </summary>
		private CIconVector[] aLines;
		private CButton btnBack = null;
		private CButton btnPrevPage = null;
		private CButton btnNextPage = null;
		private CButton btnPrevLine = null;
		private CButton btnNextLine = null;
		private CButton btnTreeTop = null;
		private CButton btnTreeBack = null;
		private CPanelScroll scrollBar = null;

		private List<CListeDataItem> dataList = null;
		private List<CQuadListeLine> rowList = null;

		private DelegateOnClickCallback onLineClickCallback = null;
		private DelegateOnClickCallback onActionClickCallback = null;

		private bool canBack;
		/// <summary>
		/// Index into dataList of the item shown in the first row. scrollTo clamps it so the last
		/// page is full when there are enough items, and to 0 otherwise.
		/// </summary>
		private int dataTopPos = 0;

		public int _topLine
		{
			get { return dataTopPos; }
		}

		public CQuadListe()
		{
			this.listeData = listeDataDefault;
		}

		/// <summary>
		/// The two flags pick one of four headers: full or sub list, double or single line. In tree
		/// mode a top button and a tree-back button replace the plain back button, so btnBack stays
		/// null.
		/// </summary>
		public void show(Canvas _display, bool _isTree, CButtonData _dataBtnAction, bool _isFullList, bool _isDoubleLine)
		{
			try
			{
				CQuadListeHeader dataHeader = null;

				if (_isFullList)
				{
					if (_isDoubleLine)
						dataHeader = listeData.dataHeaderFullDouble;
					else
						dataHeader = listeData.dataHeaderFullSingle;
				}
				else
				{
					if (_isDoubleLine)
						dataHeader = listeData.dataHeaderSubDouble;
					else
						dataHeader = listeData.dataHeaderSubSingle;
				}

				rowList = new List<CQuadListeLine>();
				// Skin 2 supplies the per-position background icon names used by scrollTo.
				mySkinItem = CSkins.getSkin(2);

				// bg lines
				if (dataHeader != null && dataHeader.lineData != null)
				{
					aLines = new CIconVector[dataHeader.lineData.myCount];
					for (int i = 0; i < dataHeader.lineData.myCount; i++)
					{
						// Each stripe sits myOffset below the previous one; for example, top 40
						// and offset 60 put stripe 2 at 160.
						aLines[i] = new CIconVector(dataHeader.lineData.myIcoBgName, dataHeader.lineData.myLeft, (dataHeader.lineData.myTop + (i * dataHeader.lineData.myOffset)), dataHeader.lineData.myWidth, dataHeader.lineData.myHeight);
						aLines[i].run(_display);
					}
				}

				// data rows
				if (dataHeader != null && dataHeader.rowData != null)
				{
					for (int i = 0; i < dataHeader.rowData.myCount; i++)
					{
						CQuadListeLine tmpLine = new CQuadListeLine(dataHeader.rowData, i, _dataBtnAction);
						rowList.Add(tmpLine);

						_display.Children.Add(tmpLine);

						// The row index i is the click key, which onLineClick and onActionClick
						// add to dataTopPos.
						tmpLine.setLineClick(onLineClick, i);
						tmpLine.setActionClick(onActionClick, i);

						tmpLine.run();
					}
				}

				// buttons
				if (_isTree)
				{
					btnTreeTop = CButton.create(listeData.dataBtnTreeTop, _display, onTop);
					btnTreeBack = CButton.create(listeData.dataBtnTreeBack, _display, onBack);
				}
				else
				{
					btnBack = CButton.create(listeData.dataBtnBack, _display, onBack);
				}

				btnPrevPage = CButton.create(listeData.dataBtnPrevPage, _display, onPagePrev);
				btnNextPage = CButton.create(listeData.dataBtnNextPage, _display, onPageNext);
				btnPrevLine = CButton.create(listeData.dataBtnPrevLine, _display, onLinePrev);
				btnNextLine = CButton.create(listeData.dataBtnNextLine, _display, onLineNext);

				// scroll bar
				if (dataHeader != null && dataHeader.dataScrollBar != null)
				{
					scrollBar = new CPanelScroll(dataHeader.dataScrollBar);
					_display.Children.Add(scrollBar);
					scrollBar.run();
				}
			}
			catch (Exception e)
			{
				CLog.logError(e.ToString());
			}
		}

		/// <summary>
		/// Releases the visuals created by show and forgets the data and callbacks. Each block is
		/// null-guarded, so it can run even if show partly failed or never ran.
		/// </summary>
		public void clear(Canvas _display)
		{
			try
			{
				if (rowList != null)
				{
					if (dataList != null)
					{
						dataList.Clear();
						dataList = null;
					}

					// iMax is taken before the loop and index 0 is removed on each pass, so every
					// row is detached from the canvas and cleared once.
					for (int i = 0, iMax = rowList.Count; i < iMax; i++)
					{
						CQuadListeLine tmpLine = rowList[0];
						rowList.RemoveAt(0);

						_display.Children.Remove(tmpLine);

						tmpLine.clear();
					}
					rowList.Clear();
					rowList = null;
				}

				if (aLines != null)
				{
					for (int i = 0, iMax = aLines.Length; i < iMax; i++)
					{
						if (aLines[i] != null)
						{
							aLines[i].clear();
							aLines[i] = null;
						}
					}

					aLines = null;
				}

				if (btnBack != null)
				{
					btnBack.clear();
					btnBack = null;
				}

				if (btnPrevPage != null)
				{
					btnPrevPage.clear();
					btnPrevPage = null;
				}

				if (btnNextPage != null)
				{
					btnNextPage.clear();
					btnNextPage = null;
				}

				if (btnPrevLine != null)
				{
					btnPrevLine.clear();
					btnPrevLine = null;
				}

				if (btnNextLine != null)
				{
					btnNextLine.clear();
					btnNextLine = null;
				}

				// Still non-null here only when rowList was null, because the first block already
				// emptied it otherwise.
				if (dataList != null)
				{
					dataList.Clear();
					dataList = null;
				}

				if (btnTreeTop != null)
				{
					btnTreeTop.clear();
					btnTreeTop = null;
				}

				if (btnTreeBack != null)
				{
					btnTreeBack.clear();
					btnTreeBack = null;
				}

				if (scrollBar != null)
				{
					scrollBar.clear();
					_display.Children.Remove(scrollBar);
					scrollBar = null;
				}

				onLineClickCallback = null;
				onActionClickCallback = null;
			}
			catch (Exception e)
			{
				CLog.logError(e.ToString());
			}
		}

		/// <summary>
		/// Installs the items and callbacks, then redraws. rowList must already exist from show,
		/// since both calcSize and scrollTo read its count. The previous list object is emptied
		/// with Clear, so a caller still holding it sees it empty.
		/// </summary>
		public void setDataList(List<CListeDataItem> _dataList, int _pos, DelegateOnClickCallback _onLineClickCallback, DelegateOnClickCallback _onActionClickCallback, bool _canBack)
		{
			try
			{
				canBack = _canBack;

				if (dataList != null)
				{
					dataList.Clear();
					dataList = null;
				}
				dataList = _dataList;

				// A negative position keeps the current scroll offset.
				if (_pos >= 0)
				{
					dataTopPos = _pos;
				}

				onLineClickCallback = _onLineClickCallback;
				onActionClickCallback = _onActionClickCallback;

				if (dataList != null)
				{
					if (scrollBar != null)
						scrollBar.calcSize(rowList.Count, dataList.Count);
					scrollTo();
				}
			}
			catch (Exception e)
			{
				CLog.logError(e.ToString());
			}
		}
		
		/// <summary>
		/// Works on btnBack, which exists only after show in non-tree mode. Disabling also blanks
		/// its label; enabling sets the translated back text.
		/// </summary>
		public void EnableBackButton(bool enable)
		{
			this.btnBack._active = enable;
			this.btnBack.IsEnabled = enable;
			this.btnBack._text = enable ? CTranslate.translate("#back") : string.Empty;
		}

		/// <summary>
		/// Disables the button and clears its text before anything else. A null icon leaves the
		/// current icons in place.
		/// </summary>
		public void SetBackButtonIcon(string icon)
		{
			EnableBackButton(false);	// disable it!
			if (icon != null)
			{
				this.btnBack.SetIcons(icon);
			}
		}

		/// <summary>
		/// Maps the row slot to an item index: dataTopPos 6 and row 2 give item 8. Clicks on empty
		/// rows past the end of the data are dropped. The callback also gets dataTopPos, which can
		/// be passed back as _pos to setDataList to keep the scroll position.
		/// </summary>
		private void onLineClick(int _clickKey)
		{
			int line = dataTopPos + _clickKey;
			if (line < dataList.Count && onLineClickCallback != null)
			{
				onLineClickCallback(dataTopPos, line);
			}
		}

		private void onActionClick(int _clickKey)
		{
			int line = dataTopPos + _clickKey;
			if (line < dataList.Count && onActionClickCallback != null)
			{
				onActionClickCallback(dataTopPos, line);
			}
		}

		private void onTop()
		{
			if (onLineClickCallback != null)
			{
				onLineClickCallback(0, -2);
			}
		}

		private void onBack()
		{
			if (onLineClickCallback != null)
			{
				onLineClickCallback(0, -1);
			}
		}

		/// <summary>
		/// Moves up one full page, clamped at 0; for example, top 3 with 4 rows gives 0.
		/// </summary>
		private void onPagePrev()
		{
			dataTopPos -= rowList.Count;
			if (dataTopPos < 0)
				dataTopPos = 0;
			scrollTo();
		}

		private void onLinePrev()
		{
			dataTopPos -= 1;
			if (dataTopPos < 0)
				dataTopPos = 0;
			scrollTo();
		}

		/// <summary>
		/// There is no upper clamp here, because scrollTo pulls the offset back so the last page
		/// stays full.
		/// </summary>
		private void onPageNext()
		{
			dataTopPos += rowList.Count;
			scrollTo();
		}

		private void onLineNext()
		{
			dataTopPos += 1;
			scrollTo();
		}



		/// <summary>
		/// Clamps dataTopPos, refills every row and sets button activity. With 4 rows and 10 items,
		/// top 8 becomes 6 and the rows show items 6 to 9. With 2 items, top becomes -2 and then 0,
		/// and rows 2 and 3 are cleared.
		/// </summary>
		private void scrollTo()
		{
			try
			{
				// ist das Ende erreicht?
				if ((dataTopPos + rowList.Count) > dataList.Count)
				{
					dataTopPos = dataList.Count - rowList.Count;
				}

				if (dataTopPos < 0)
				{
					dataTopPos = 0;
				}

				for (int i = 0; i < rowList.Count; i++)
				{
					int dataPos = dataTopPos + i;
					string sIconName = null;
					if (mySkinItem != null)
					{
						// The background icon follows the item position, not the row slot, so the
						// stripe colours move with the items while scrolling.
						sIconName = mySkinItem.getIconName(dataPos);
					}

					if (dataPos < dataList.Count)
					{
						rowList[i].setData(true, dataList[dataPos], sIconName);
					}
					else
					{
						rowList[i].clearData(sIconName);
					}
				}

				// ist das Ende erreicht?
				bool bLower = dataTopPos + rowList.Count < dataList.Count;
				bool bHigher = dataTopPos > 0;

				btnPrevPage._active = bHigher;
				btnPrevLine._active = bHigher;
				btnNextPage._active = bLower;
				btnNextLine._active = bLower;

				// The back and tree buttons follow canBack from setDataList, reapplied on every
				// redraw.
				if (btnBack != null)
					btnBack._active = canBack;

				if (btnTreeTop != null)
					btnTreeTop._active = canBack;

				if (btnTreeBack != null)
					btnTreeBack._active = canBack;

				if (scrollBar != null)
					scrollBar._pos = dataTopPos;
			}
			catch (Exception e)
			{
				CLog.logError(e.ToString());
			}
		}

		/// <summary>
		/// Receives the current top item index and the clicked item index, or -1 for back and -2
		/// for top with a top index of 0.
		/// </summary>
		public delegate void DelegateOnClickCallback(int _topLine, int _clickLine);
	}
}
