/*
 * A frame whose click hands control to a separate child frame. Start and Stop run the child
 * together with this frame and add it to or remove it from an ancestor panel. Show collapses the
 * tiler and enables the child, and OnFinish, reached through Disappear, reverses that.
 */
using dalnetix.UI.Extension;
using dalnetix.UI.Panel;

using System.Windows;

using System.Xml;


namespace dalnetix.UI.Frame
{
    /// <summary>
    /// 자식 클래스를 생성하여 실질적인 UI 기능을 제어하는 프레임
    /// </summary>
    public abstract class CChildControllerFrame : CBasicFrame, IDisappearable
    {
        //constructor
        public CChildControllerFrame(XmlReader xml)
            : base(xml)
        {

        }





        //property
        public virtual CFrame Child
        {
            get;
            set;
        }





        //method
        public override void Start()
        {
            base.Start();

            try
            {
                // The child goes into entry 2 of GetParents(2), or entry 1 when that is null. The
                // Contains check keeps it from being added twice across repeated starts.
                if (Child != null)
                {
                    Child.Start();
                    var parents = this.GetParents(2);
                    var parent = parents[2] ?? parents[1];
                    if (parent.Children.Contains(Child) == false)
                    {
                        parent.Children.Add(Child);
                    }
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }



        public override void Stop()
        {
            try
            {
                try
                {
                    if (Child != null)
                    {
                        Child.Stop();
                        var parents = this.GetParents(2);
                        var parent = parents[2] ?? parents[1];
                        // Removes the child from the same ancestor that Start chose, and the base
                        // Stop in the finally block runs even if this fails.
                        parent.Children.Remove(Child);
                    }
                }
                catch (System.Exception e)
                {
                    CLog.logError(this.GetType().FullName, e);
                }
            }
            finally
            {
                base.Stop();
            }
        }



        public virtual void Disappear()
        {
            OnFinish(1);
        }



        protected override void Show(Point point)
        {
            // Click handler wired by CClickableFrame.Start. It needs a Child and a Tiler parent.
            this.Tiler.Collapse();
            Child.Enable();
        }



        protected virtual void OnFinish(int value = 1)
        {
            // The value argument is not read here.
            Child.Disable();
            this.Tiler.Enable();
        }
    }
}
