/*
 * Frame that manages a child frame. Start starts the child and places it in an ancestor panel, and
 * Stop stops it and removes it. Showing hides this frame's parent element and shows the child.
 * OnFinish, also reached through Disappear, reverses that swap.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using dalnetix.Data;
using dalnetix.UI.Extension;

namespace dalnetix.UI.Frame
{
    public abstract class CTagChildControllerFrame : CTagFrame, IDisappearable
    {
        public CTagChildControllerFrame(XmlReader xml) : base(xml)
        { }

        public virtual CFrame Child { get; set; }

        public override void Start()
        {
            base.Start();

            try
            {
                if (Child != null)
                {
                    Child.Start();
                    var parents = this.GetParents(2);
                    var parent = parents[2] ?? parents[1];
                    // The Contains check keeps repeated Starts from adding the same child twice.
                    if (!parent.Children.Contains(Child)) parent.Children.Add(Child);
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        public override void Stop()
        {
            base.Stop();

            try
            {
                if (Child != null)
                {
                    Child.Stop();
                    var parents = this.GetParents(2);
                    var parent = parents[2] ?? parents[1];
                    parent.Children.Remove(Child);
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        /// <summary>
        /// Goes through OnFinish with a fixed value of 1, which the base OnFinish does not use.
        /// </summary>
        public virtual void Disappear()
        {
            OnFinish(1);
        }

        /// <summary>
        /// The point is ignored. If Parent is not a UIElement, Disable receives null and does
        /// nothing, but the child is still shown.
        /// </summary>
        protected override void Show(Point point)
        {
            (Parent as UIElement).Disable();
            Child.Enable();
        }

        protected virtual void OnFinish(int value)
        {
            Child.Disable();
            (Parent as UIElement).Enable();
        }
    }
}
