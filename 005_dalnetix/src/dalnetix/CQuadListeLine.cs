/*
 * Draws one list row as a Canvas placed by its row index. The row holds a background icon, a
 * pressed-state icon, up to two text fields, a status icon and an optional action button. run
 * creates the children and hooks the mouse: a left press shows the pressed icon, release fires the
 * line callback with the row's key, and leaving the row cancels the press. setData fills the row
 * from an item and clearData blanks it; a blank row ignores presses. An action-button click
 * records its time, and presses within 300 ms afterwards are ignored so the same tap does not also
 * count as a row click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace dalnetix
{
	internal class CQuadListeLine : Canvas
	{
		internal delegate void DelegateOnClick(int _key);

		private DelegateOnClick myOnLineClick = null;
		private DelegateOnClick myOnActionClick = null;
		private int myLineClickKey = 0;
		private int myActionClickKey = 0;
		/// <summary>
		/// True between an accepted press and its release or leave; only then does a release fire
		/// the line callback.
		/// </summary>
		private bool myIsDown = false;
		/// <summary>
		/// Set to false by clearData or setData(false), which blocks presses.
		/// </summary>
		private bool myActive = true;
		private CIconVector myIconDown = null;
		private CIconVector myIconBg = null;
		/// <summary>
		/// Tick 0 lets the first press pass the 300 ms bounce filter.
		/// </summary>
		private DateTime lastActionClick = new DateTime(0);

		private int aktLine;
		private CListeRowData rowData = null;
		private CButtonData dataBtnAction = null;
		private CText myText1 = null;
		private CText myText2 = null;
		private CIconVector myIconStatus = null;
		private CButton myBtnAction = null;

		internal CQuadListeLine(CListeRowData _rowData, int _aktLine, CButtonData _dataBtnAction)
		{
			rowData = _rowData;
			aktLine = _aktLine;
			dataBtnAction = _dataBtnAction;

			// Rows stack by myOffset; for example, myTop 100, myOffset 50 and row 2 give top 200.
			int tmpTop = rowData.myTop + (aktLine * rowData.myOffset);
			this.Width = rowData.myWidth;
			this.Height = rowData.myHeight;
			this.SetValue(Canvas.LeftProperty, (double)rowData.myLeft);
			this.SetValue(Canvas.TopProperty, (double)tmpTop);
		}

		internal void run()
		{
			try
			{
				// bg
				myIconBg = CIconVector.create("", rowData.myWidth, rowData.myHeight, this);

				myIconDown = CIconVector.create(rowData.myIconDownName, rowData.myWidth, rowData.myHeight, this);
				myIconDown.Visibility = Visibility.Hidden;

				if (dataBtnAction != null)
				{
					myBtnAction = CButton.create(dataBtnAction, this, onActionClick);
				}

				if (rowData.myText1Data != null)
				{
					// The flag tells createText whether this row has an action button.
					myText1 = rowData.myText1Data.createText(dataBtnAction != null);
					myText1.run(this);
				}

				if (rowData.myText2Data != null)
				{
					myText2 = rowData.myText2Data.createText(dataBtnAction != null);
					myText2.run(this);
				}

				myIconStatus = CIconVector.create(rowData.myIconStatusData, this);

				this.MouseLeftButtonDown += new MouseButtonEventHandler(btn_MouseLeftButtonDown);
				this.MouseLeftButtonUp += new MouseButtonEventHandler(btn_MouseLeftButtonUp);
				this.MouseLeave += new MouseEventHandler(btn_MouseLeave);

			}
			catch (Exception e)
			{
				CLog.logError(this.GetType().FullName, e);
			}

		}

		internal void clear()
		{
			try
			{
				// Removing a new delegate instance works because delegates compare equal by target
				// and method.
				this.MouseLeftButtonDown -= new MouseButtonEventHandler(btn_MouseLeftButtonDown);
				this.MouseLeftButtonUp -= new MouseButtonEventHandler(btn_MouseLeftButtonUp);
				this.MouseLeave -= new MouseEventHandler(btn_MouseLeave);

				if (myIconBg != null)
				{
					myIconBg.clear();
					myIconBg = null;
				}

				if (myIconDown != null)
				{
					myIconDown.clear();
					myIconDown = null;
				}

				if (myText1 != null)
				{
					myText1.clear();
					myText1 = null;
				}

				if (myText2 != null)
				{
					myText2.clear();
					myText2 = null;
				}

				if (myIconStatus != null)
				{
					myIconStatus.clear();
					myIconStatus = null;
				}

				if (myBtnAction != null)
				{
					myBtnAction.clear();
					myBtnAction = null;
				}

				myOnLineClick = null;
				myOnActionClick = null;
			}
			catch (Exception e)
			{
				CLog.logError(this.GetType().FullName, e);
			}
		}

		/// <summary>
		/// The overloads without a key keep the previously set key.
		/// </summary>
		internal void setLineClick(DelegateOnClick _onClick)
		{
			myOnLineClick = _onClick;
		}

		internal void setLineClick(DelegateOnClick _onClick, int _clickKey)
		{
			myOnLineClick = _onClick;
			myLineClickKey = _clickKey;
		}

		internal void setActionClick(DelegateOnClick _onClick)
		{
			myOnActionClick = _onClick;
		}

		internal void setActionClick(DelegateOnClick _onClick, int _clickKey)
		{
			myOnActionClick = _onClick;
			myActionClickKey = _clickKey;
		}

		/// <summary>
		/// Records the click time for the bounce filter in btn_MouseLeftButtonDown before
		/// forwarding the key.
		/// </summary>
		private void onActionClick()
		{
			lastActionClick = DateTime.Now;
			if (myOnActionClick != null)
			{
				myOnActionClick(myActionClickKey);
			}
		}


		//Maus zieht aus dem Element heraus
		private void btn_MouseLeave(object sender, EventArgs args)
		{
			try
			{
				if (myIsDown)
				{
					myIconDown.Visibility = Visibility.Hidden;
					myIsDown = false;
				}
			}
			catch (Exception e)
			{
				CLog.logError(this.GetType().FullName, e);
			}
		}

		private void btn_MouseLeftButtonUp(object sender, MouseEventArgs args)
		{
			try
			{
				if (myIsDown)
				{
					myIconDown.Visibility = Visibility.Hidden;
					myIsDown = false;
					if (myOnLineClick != null)
					{
						myOnLineClick(myLineClickKey);
					}
				}
			}
			catch (Exception e)
			{
				CLog.logError(this.GetType().FullName, e);
			}
		}

		private void btn_MouseLeftButtonDown(object sender, MouseEventArgs args)
		{
			try
			{
				if (myActive)
				{
					// Touchpanel bounce filter
					TimeSpan duration = (DateTime.Now - lastActionClick);
					// A press within 300 ms of the last action-button click is ignored; an action
					// at t and a press at t+200 ms leave the row unpressed.
					if (duration.TotalMilliseconds > 300)
					{
						myIconDown.Visibility = Visibility.Visible;
						myIsDown = true;
					}
				}
			}
			catch (Exception e)
			{
				CLog.logError(this.GetType().FullName, e);
			}
		}

		/// <summary>
		/// Hides any pending pressed visual first, so a refilled row never looks pressed. Active
		/// rows get the active text colours. Texts, status icon and background come from the item,
		/// and the action button is shown.
		/// </summary>
		internal void setData(bool _isActive, CListeDataItem _data, string _bgIcon)
		{
			try
			{
				myActive = _isActive;
				myIconDown.Visibility = Visibility.Hidden;

				if (myActive)
				{
					if (myText1 != null)
					{
						myText1._fontColor = rowData.myText1Data.txtColorActive;
					}
					if (myText2 != null)
					{
						myText2._fontColor = rowData.myText2Data.txtColorActive;
					}
				}
				else
				{
					if (myText1 != null)
					{
						myText1._fontColor = rowData.myText1Data.txtColorInactive;
					}
					if (myText2 != null)
					{
						myText2._fontColor = rowData.myText2Data.txtColorInactive;
					}
				}

				if (myText1 != null)
				{
					myText1._text = _data.myText1;
				}
				if (myText2 != null)
				{
					myText2._text = _data.myText2;
				}
				if (myIconStatus != null)
				{
					myIconStatus._icon = _data.myIcon;
				}
				myIconBg._icon = _bgIcon;

				if (myBtnAction != null)
				{
					myBtnAction.Visibility = Visibility.Visible;
				}
			}
			catch (Exception e)
			{
				CLog.logError(this.GetType().FullName, e);
			}
		}

		/// <summary>
		/// Blank rows get inactive colours, empty texts, no status icon and a hidden action button.
		/// They still receive the position's background icon, so the stripe pattern continues.
		/// </summary>
		internal void clearData(string _bgIcon)
		{
			try
			{
				myActive = false;
				myIconDown.Visibility = Visibility.Hidden;

				if (myText1 != null)
				{
					myText1._fontColor = rowData.myText1Data.txtColorInactive;
					myText1._text = "";
				}

				if (myText2 != null)
				{
					myText2._fontColor = rowData.myText2Data.txtColorInactive;
					myText2._text = "";
				}

				if (myIconStatus != null)
				{
					myIconStatus._icon = null;
				}
				myIconBg._icon = _bgIcon;

				if (myBtnAction != null)
				{
					myBtnAction.Visibility = Visibility.Hidden;
				}
			}
			catch (Exception e)
			{
				CLog.logError(this.GetType().FullName, e);
			}
		}
	}
}
