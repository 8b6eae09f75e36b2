/*
 * Adds a click area and a highlight background to a frame. A static Data, parsed once from the
 * click_area element, is shared by all instances. Start builds the area from it, routes its clicks
 * to the abstract Show and creates the highlight collapsed at the area's size. Mark and Unmark
 * toggle the highlight, and Stop removes both parts.
 */
using dalnetix.UI.Extension;

using System;
using System.Collections.Generic;

using System.Windows;

using System.Xml;


namespace dalnetix.UI.Frame
{
    /// <summary>
    /// 클릭시 팝업을 출력해주는 프레임의 확장. Frame 클래스에 IMarkableCanvas와 IMarkableComponent의 구현체가 마크 기능을 수행하기 위한 CIconVector, 그리고 클릭을 수행
    /// 할 수 있는 CClickArea 컴포넌트를 통합구현하고 있다.
    /// </summary>
    public abstract class CClickableFrame : CFrame, IMarkableCanvas
    {
        /// <summary>
        /// Hides CFrame.data and holds the shared design that Start reads.
        /// </summary>
        protected static CClickableFrame.Data data;
        private CClickArea area;
        private CIconVector highlightBackground;





        //constructor
        public CClickableFrame()
        {

        }





        //property
        protected CClickArea Area
        {
            get
            {
                return area;
            }
        }



        protected CIconVector HighlightBackground
        {
            get
            {
                return highlightBackground;
            }
        }





        //method
        public static new void LoadDesignData(XmlReader xml)
        {
            // The first call wins, and CFrame.data is filled when still empty so both levels share
            // one design.
            if (data == null)
            {
                data = new Data(xml);
            }
            if (CFrame.data == null)
            {
                CFrame.data = data;
            }
        }



        public override void Start()
        {
            // Does nothing when the design has no click_area, leaving Area and HighlightBackground
            // null. An exception, for example when no design has been loaded yet, is only logged.
            try
            {
                //trap click area
                if (data.AreaData != null)
                {
                    area = new CClickArea(data.AreaData);
                    this.Children.Add(area);
                    // Every click on the area is routed to the derived Show.
                    area.run(new CClickArea.DelegateOnClick(Show));


                    //trap highlight
                    highlightBackground = CIconVector.create(data.HighlightBackgroundName, data.AreaData.Width, data.AreaData.Height, this);
                    // The highlight starts collapsed, and Mark shows it.
                    highlightBackground.Collapse();
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }



        public override void Stop()
        {
            // Parts that are null, because Start never ran or found no click_area, are skipped.
            try
            {
                //trap click area
                if (area != null)
                {
                    area.clear();
                    this.Children.Remove(area);
                    area = null;
                }


                //trap highlight
                if (highlightBackground != null)
                {
                    highlightBackground.clear();
                    highlightBackground = null;
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }



        /// <summary>
        /// highlightBackground 컴포넌트를 활성화한다.
        /// </summary>
        public void Mark()
        {
            // Does nothing before Start or when the design has no click_area.
            if (highlightBackground != null)
            {
                highlightBackground.Enable();
            }
        }



        /// <summary>
        /// highlightBackground 컴포넌트를 비활성화한다.
        /// </summary>
        public void Unmark()
        {
            if (highlightBackground != null)
            {
                highlightBackground.Collapse();
            }
        }



        /// <summary>
        /// 해당 프레임이 클릭되으로써 출력할 팝업창
        /// </summary>
        /// <param name="point">프레임이 위치한 좌표</param>
        protected abstract void Show(Point point);





        //data
        protected class Data : CFrame.Data
        {
            public Data(XmlReader xml)
                : base(xml)
            {

            }





            //property
            public CClickAreaData AreaData
            {
                get;
                private set;
            }



            public string HighlightBackgroundName
            {
                get;
                private set;
            }





            //method
            protected override void LoadDataAdditions(XmlReader xml)
            {
                // Only click_area is recognised. Other elements are passed over, but their
                // children are still visited. The ico_mark attribute is read while the reader is
                // on the click_area element, before the reader is given to CClickAreaData.
                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                case "click_area":
                                    HighlightBackgroundName = xml.GetAttribute("ico_mark");
                                    AreaData = new CClickAreaData(xml);
                                    break;
                            }
                            break;
                    }
                }
            }
        }
    }
}
