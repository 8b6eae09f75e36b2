/*
 * Frame bound to one data tag. Configuration reads the tag ID from XML, and the constructor adopts
 * that Tag. When the frame is loaded it registers a change callback with the tag, and Stop
 * releases the callback. Updates for the matching ID are stored on the tag and written to the
 * first ValueString entry.
 */
using System;
using System.Windows;
using System.Xml;
using dalnetix.Data;

namespace dalnetix.UI.Frame
{
    public abstract class CTagFrame : CBasicFrame
    {
        /// <summary>
        /// Nested configuration that adds the ID of the first tag. Subclasses derive from it to add
        /// further tags.
        /// </summary>
        public class Configuration : CBasicFrame.Configuration
        {
            private Tag tag1 = new Tag();

            public Configuration(XmlReader xml) : base(xml)
            {}

            public Tag Tag1 { get { return tag1; } }

            public override void LoadData(XmlReader xml)
            {
                base.LoadData(xml);

                if (xml.HasAttributes)
                {
                    // Tries co1 first and then ko1. TryParse sets id to 0 on failure, so if
                    // neither parses the ID is 0. For example, co1="x" with ko1="12" gives 12.
                    var id = 0;
                    // value link
                    if (!Int32.TryParse(xml.GetAttribute("co1"), out id))
                        Int32.TryParse(xml.GetAttribute("ko1"), out id);                    
                    Tag1.ID = id;
                }
            }
        }

        /// <summary>
        /// Kept in a field so Stop can remove the same delegate instance that Start added.
        /// </summary>
        private RoutedEventHandler loadHandler;

        public CTagFrame(XmlReader xml)
            : base(xml)
        {
            // "G" is the general numeric format, so 3.5 is shown as "3.5".
            DatumFormat = "G";
            var configuration = this.configuration as Configuration;
            // If the configuration is not this class's Configuration, Tag1 is a fresh Tag with
            // default values.
            Tag1 = configuration != null ? configuration.Tag1 : new Tag();
            loadHandler = OnLoad;
        }

        public Tag Tag1 { get; set; }

        public string DatumFormat { get; protected set; }

        public override void Start()
        {
            base.Start();
            // Registration with the tag is deferred until Loaded fires, in OnLoad.
            Loaded += loadHandler;
        }

        protected override void LoadConfigurationData(XmlReader xml)
        {
            // The null check leaves an existing configuration in place. Subclasses override this
            // method to create their own Configuration type.
            if (this.configuration == null)
                this.configuration = new Configuration(xml);
        }

        protected virtual void OnLoad(object sender, RoutedEventArgs args)
        {
            Tag1.Register(OnTag1Changed);
        }

        public override void Stop()
        {
            Tag1.Release(OnTag1Changed);
            Loaded -= loadHandler;
            base.Stop();
        }

        protected virtual void OnTag1Changed(int tagID, double numericValue, string textValue)
        {
            // Callbacks for other tag IDs are ignored. An empty or null textValue means a numeric
            // update, which is formatted with DatumFormat. Otherwise the text is stored and shown
            // as it is.
            if (tagID == Tag1.ID)
            {
                if (string.IsNullOrEmpty(textValue))
                {
                    Tag1.Value = numericValue;
                    ValueString[0]._text = Tag1.Value.ToString(DatumFormat);
                }
                else
                {
                    Tag1.Text = textValue;
                    ValueString[0]._text = Tag1.Text;
                }
            }
        }
    }
}
