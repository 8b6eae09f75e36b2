/*
 * Extends the single-tag frame with a second tag read from co2 or ko2. Registration and release
 * follow the base: on load the base registers Tag1 first and then Tag2 is added, and Stop releases
 * Tag2 before the base releases Tag1. Tag2 updates are stored on the tag without touching the
 * display.
 */
using System.Xml;
using dalnetix.Data;

namespace dalnetix.UI.Frame
{
    public abstract class CTwinTagFrame : CTagFrame
    {
        public class Configuration : CTagFrame.Configuration
        {
            private Tag tag2 = new Tag();

            public Configuration(XmlReader xml) : base(xml)
            {}

            public Tag Tag2 { get { return tag2; } }

            public override void LoadData(XmlReader xml)
            {
                base.LoadData(xml);

                if (xml.HasAttributes)
                {
                    // Tries co2 first and then ko2. If neither parses, the ID is 0.
                    var id = 0;
                    // value link
                    if (!int.TryParse(xml.GetAttribute("co2"), out id))
                        int.TryParse(xml.GetAttribute("ko2"), out id);
                    Tag2.ID = id;
                }
            }
        }

        public CTwinTagFrame(XmlReader xml)
            : base(xml)
        {
            var configuration = this.configuration as Configuration;
            // Falls back to a fresh Tag when the configuration is not this level's Configuration.
            Tag2 = configuration != null ? configuration.Tag2 : new Tag();
        }

        public Tag Tag2 { get; set; }

        protected override void LoadConfigurationData(XmlReader xml)
        {
            if (this.configuration == null)
                this.configuration = new Configuration(xml);
        }

        /// <summary>
        /// Tag1 is registered by the base before Tag2.
        /// </summary>
        protected override void OnLoad(object sender, System.Windows.RoutedEventArgs args)
        {
            base.OnLoad(sender, args);
            Tag2.Register(OnTag2Changed);
        }

        /// <summary>
        /// Tag2 is released before the base releases Tag1 and removes the Loaded handler.
        /// </summary>
        public override void Stop()
        {
            Tag2.Release(OnTag2Changed);
            base.Stop();
        }

        /// <summary>
        /// Stores only the numeric value or the text. The displayed value string is not updated for
        /// Tag2.
        /// </summary>
        protected virtual void OnTag2Changed(int tagID, double numericValue, string textValue)
        {
            if (tagID == Tag2.ID)
            {
                if (string.IsNullOrEmpty(textValue))
                {
                    Tag2.Value = numericValue;
                }
                else
                {
                    Tag2.Text = textValue;
                }
            }
        }
    }
}
