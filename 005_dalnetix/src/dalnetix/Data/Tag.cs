/*
 * Holds one tag's id, numeric value, text, unit and display format, and connects it to
 * CQuadEnvironment._item. Register and Release keep the local set of change listeners and forward
 * each registration and release to registerTag and releaseTag. SetValue and SetText write the new
 * value through writeTagNum or writeTagText, while the Value and Text setters only change the
 * local copy.
 */
using System;
using System.Collections.Generic;

using dalnetix.Core.Extension;

namespace dalnetix.Data
{
    public sealed class Tag
    {
        private const string defaultFormat = "{0:N1} {1}";

        private List<CQuadEnvironment.DelegateOnTagChanged> actions;
        private CQuadEnvironment.DelegateOnTagChanged action;
        private int id;
        private double value;
        private string text;
        private string format = defaultFormat;
        private string unit;

        public Tag() { }

        public Tag(int id)
        {
            this.id = id;
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public double Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        public string Format
        {
            get { return format; }
            set { format = value; }
        }

        public string FormattedValue
        {
            get
            {
                // With a unit, the format receives the value as {0} and the unit as {1}; under the
                // default format, 21.456 and "°C" give "21.5 °C" in a culture that uses a decimal
                // dot. Without a unit, the format is ignored and the plain number is returned.
                if (!String.IsNullOrEmpty(unit))
                {
                    return String.Format(format, value, unit);
                }
                else
                {
                    return value.ToString();
                }
            }
        }

        public void Register(CQuadEnvironment.DelegateOnTagChanged action)
        {
            // A tag with ID 0 or below, such as each one Tags creates, ignores registration
            // entirely.
            if (ID > 0)
            {
                bool isRegistered = true;

                // The first listener sits alone in action, and the second moves both into actions.
                // Registering a twice builds [a], finds a already there, and skips the forward.
                if (this.action == null)
                {
                    this.action = action;
                }
                else
                {
                    if (actions == null)
                    {
                        actions = new List<CQuadEnvironment.DelegateOnTagChanged>();
                        actions.Add(this.action);
                    }

                    if (isRegistered = !actions.Contains(action))
                    {
                        actions.Add(action);
                    }
                }

                if (isRegistered)
                {
                    CQuadEnvironment._item.registerTag(ID, action);
                }
            }
        }

        public void Release(CQuadEnvironment.DelegateOnTagChanged action)
        {
            // With a single listener, the stored delegate is dropped whichever delegate was
            // passed, and releaseTag still receives the passed one.
            if (actions == null)
            {
                this.action = null;
            }
            else
            {
                actions.Remove(action);

                // While other listeners remain, action keeps the first delegate even if that one
                // was just removed.
                if (actions.IsEmpty())
                {
                    actions = null;
                    this.action = null;
                }
            }

            CQuadEnvironment._item.releaseTag(ID, action);
        }

        /// <summary>
        /// Unlike Register, this does not check the ID, so releaseTag is called for every stored
        /// listener whatever the ID.
        /// </summary>
        public void Release()
        {
            if (actions == null)
            {
                if (action != null)
                {
                    CQuadEnvironment._item.releaseTag(ID, action);
                }
                action = null;
            }
            else
            {
                foreach (var item in actions)
                {
                    CQuadEnvironment._item.releaseTag(ID, item);
                }

                actions.Clear();
                actions = null;
                action = null;
            }
        }

        public void SetValue(double value)
        {
            this.value = value;
            CQuadEnvironment._item.writeTagNum(ID, value);
        }

        public void SetText(string text)
        {
            this.text = text;
            CQuadEnvironment._item.writeTagText(ID, text);
        }

        public override string ToString()
        {
            return String.Format("{0} [{1}]: Value: [{2}], Unit: [{3}], Format: [{4}], FormattedValue: [{5}], Text: [{6}]",
                this.GetType().Name, id, value, unit, format, FormattedValue, text);
        }
    }
}
