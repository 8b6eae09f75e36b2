using dalnetix.UI.Extension;
using dalnetix.UI.Panel;

using System;

using System.Windows.Controls;

using System.Xml;


namespace dalnetix.UI.Frame
{
    /// <summary>
    /// 프레임은 프레임을 담은 타일러의 Start/Stop에 맞춰 시작되고 종료되는 UI 컴포넌트로, 역할에 따라 다양한 확장 클래스를 가진다.
    /// <p>프레임은 이름에 맞게 색다른 틀을 갖추고 있는 것이 아니라, 데이터 로직을 담기 위한 인터블럭 컴포넌트이다.
    /// 실제 틀은 Tiler가 가지고 있으며, 자식 프레임의 상태를 제어하여 시스템적 기능을 수행한다.</p>
    /// </summary>
    public abstract class CFrame : Canvas
    {
        /// <summary>
        /// 디자인 데이터를 담을 프로퍼티
        /// </summary>
        protected static CFrame.Data data;



        /// <summary>
        /// 프레임 사용
        /// </summary>
        public abstract void Start();



        /// <summary>
        /// 프레임 사용 종료
        /// </summary>
        public abstract void Stop();
        





        //constructor
        public CFrame():base()
        {
            // Every frame starts disabled.
            this.Disable();
        }



        //property
        public Tiler<CFrame> Tiler
        {
            get
            {
                // Null when the frame is not hosted directly in a Tiler<CFrame>.
                return this.Parent as Tiler<CFrame>;
            }
        }



        //method
        /// <summary>
        /// 프레임의 디자인 데이터를 로드한다.
        /// </summary>
        /// <param name="xml">정적 디자인 정보를 보유한 xml</param>
        public static void LoadDesignData(XmlReader xml)
        {
            // Static and loaded once, so later calls are ignored. Subclasses may fill this from
            // their own data first.
            if (data == null)
            {
                data = new Data(xml);
            }
        }





        //data
        /// <summary>
        /// 프레임의 디자인 데이터를 보관하는 데이터 객체
        /// </summary>
        protected class Data
        {
            private int left;
            private int top;
            private int width;
            private int height;





            //constructor
            /// <summary>
            /// xml을 받아서 데이터를 로드함
            /// </summary>
            /// <param name="xml">UI 정보가 적힌 XML Buffer</param>
            public Data(XmlReader xml)
            {
                LoadData(xml);
            }





            //property
            public int Left
            {
                get
                {
                    return left;
                }
            }



            public int Top
            {
                get
                {
                    return top;
                }
            }



            public int Width
            {
                get
                {
                    return width;
                }
            }



            public int Height
            {
                get
                {
                    return height;
                }
            }





            //method
            protected void LoadData(
                XmlReader xml)
            {
                xml.MoveToContent();

                if (xml.HasAttributes)
                {
                    // A missing or unparseable attribute leaves its field at 0.
                    Int32.TryParse(xml.GetAttribute("left"), out left);
                    Int32.TryParse(xml.GetAttribute("top"), out top);
                    Int32.TryParse(xml.GetAttribute("width"), out width);
                    Int32.TryParse(xml.GetAttribute("height"), out height);
                
                    // Called only when the root element has attributes.
                    LoadAttributeAdditions(xml);
                }

                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                default:
                                    // Each child element goes to LoadDataAdditions as its own
                                    // subtree. The override's first Read lands on the element
                                    // itself, and disposing the subtree leaves this reader on its
                                    // end so the loop continues with the next sibling.
                                    using (XmlReader tmpXml = xml.ReadSubtree())
                                    {
                                        LoadDataAdditions(tmpXml);
                                    }
                                    break;
                            }
                            break;
                    }
                }
            }



            protected virtual void LoadAttributeAdditions(XmlReader xml)
            {

            }



            protected virtual void LoadDataAdditions(XmlReader xml)
            {
            
            }
        }
    }
}
