/*
 * Base frame that owns a popup and drives it through the frame's lifecycle. The first Start runs
 * the popup inside an ancestor panel. Later Starts only re-enable it, and Stop hides it. Showing
 * the frame opens the popup with the label caption, and the popup's finish callback hides it
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using dalnetix.Data;
using dalnetix.UI.Extension;
using dalnetix.UI.Popup;

namespace dalnetix.UI.Frame
{
    public abstract class CPopupControllerFrame : CTwinTagFrame
    {
        /// <summary>
        /// Ensures Popup.Run happens once per frame. Later Starts only call Enable.
        /// </summary>
        private bool initialized;

        public CPopupControllerFrame(XmlReader xml) : base(xml)
        {}

        public virtual CPopup Popup { get; protected set; }

        public override void Start()
        {
            base.Start();

            try
            {
                if (Popup != null)
                {
                    // Uses the element at index 2 of GetParents(2) and falls back to index 1 when
                    // that entry is null.
                    var parents = this.GetParents(2);
                    var parent = parents[2] ?? parents[1];
                    if (initialized) Popup.Enable();
                    else { Popup.Run(parent); initialized = true; }
                }
            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown, so a failing popup does not break the caller's
                // Start sequence.
                CLog.logError(GetType().FullName, e);
            }
        }

        public override void Stop()
        {
            base.Stop();

            try
            {
                if (Popup != null)
                    Popup.Hide();
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        protected override void Show(Point point)
        {
            // The point is ignored. The popup shows the caption text and calls OnFinish when it
            // closes.
            Popup.Show(LabelCaption._text, OnFinish);
        }

        protected virtual void OnFinish(CPopup.PopupResult result)
        {
            Popup.Hide();
        }
    }
}
