/*
 * Builds a control from color-picker data and, while loading that data, creates up to three
 * CIconVector instances (IconBG, IconCP, IconFG), each with the position and size the base class
 * has just parsed. create builds the control and runs it inside the given parent, or returns null
 * for null data; run and clear only call the CBaseControl versions.
 */
using System;
using System.Windows.Controls;
using dalnetix.UI;

namespace dalnetix
{
	public class CColorPicker : CBaseControl 
	{
        private Canvas myParent = null;
		CIconVector IconBG;
		CIconVector IconCP;
		CIconVector IconFG;

        public static CColorPicker create(CColorPickerData _data, Canvas _parent)
		{
			if (_data != null)
			{
                CColorPicker image = new CColorPicker(_data);
                image.run(_parent);
				return image;
			}

			return null;
		}

		public CColorPicker(CColorPickerData _data) : base(_data)
		{
		}

        protected override void onLoadData(CBaseControlData _data)
        {
            base.onLoadData(_data);

            try
            {
                // If _data is not a CColorPickerData, data is null; the NullReferenceException on
                // the next line is caught and logged, and no icon is created.
                CColorPickerData data = _data as CColorPickerData;

                if (data.myIconBG != null )
                {
                    IconBG = new CIconVector(data.myIconBG, myLeft, myTop, myWidth, myHeight);
                }
                if (data.myIconCP != null)
                {
                    IconCP = new CIconVector(data.myIconCP, myLeft, myTop, myWidth, myHeight);
                }
                if (data.myIconFG != null)
                {
                    IconFG = new CIconVector(data.myIconFG, myLeft, myTop, myWidth, myHeight);
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

		public override void run()
		{
            base.run();
		}

		public override void clear()
		{
            base.clear();
		}
	}
}
