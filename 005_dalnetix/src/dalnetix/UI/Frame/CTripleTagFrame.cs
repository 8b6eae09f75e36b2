/*
 * Adds a third tag to the twin-tag frame, configured from co3 or ko3. It registers the tag's
 * change callback on load, after the first two tags, and releases it on Stop. Tag3 updates are
 * stored on the tag only, without changing any displayed text.
 */
using System.Xml;
using dalnetix.Data;

namespace dalnetix.UI.Frame
{
    public abstract class CTripleTagFrame : CTwinTagFrame
    {
        public class Configuration : CTwinTagFrame.Configuration
        {
            private Tag tag3 = new Tag();

            public Configuration(XmlReader xml) : base(xml)
            {}

            public Tag Tag3 { get { return tag3; } }

            public override void LoadData(XmlReader xml)
            {
                base.LoadData(xml);

                if (xml.HasAttributes)
                {
                    // Tries co3 first and then ko3. If neither parses, the ID is 0.
                    var id = 0;
                    // value link
                    if (!int.TryParse(xml.GetAttribute("co3"), out id))
                        int.TryParse(xml.GetAttribute("ko3"), out id);
                    Tag3.ID = id;
                }
            }
        }

        public CTripleTagFrame(XmlReader xml)
            : base(xml)
        {
            var configuration = this.configuration as Configuration;
            // Falls back to a fresh Tag when the configuration is not this level's Configuration.
            Tag3 = configuration != null ? configuration.Tag3 : new Tag();
        }

        public Tag Tag3 { get; set; }

        protected override void LoadConfigurationData(XmlReader xml)
        {
            if (this.configuration == null)
                this.configuration = new Configuration(xml);
        }

        /// <summary>
        /// Tag1 and Tag2 are registered by the base OnLoad chain before Tag3.
        /// </summary>
        protected override void OnLoad(object sender, System.Windows.RoutedEventArgs args)
        {
            base.OnLoad(sender, args);
            Tag3.Register(OnTag3Changed);
        }

        /// <summary>
        /// Tag3 is released first, and then the base releases Tag2 and Tag1 and unhooks Loaded.
        /// </summary>
        public override void Stop()
        {
            Tag3.Release(OnTag3Changed);
            base.Stop();
        }

        /// <summary>
        /// Unlike Tag1, this only stores the value or text and leaves ValueString untouched.
        /// </summary>
        protected virtual void OnTag3Changed(int tagID, double numericValue, string textValue)
        {
            if (tagID == Tag3.ID)
            {
                if (string.IsNullOrEmpty(textValue))
                {
                    Tag3.Value = numericValue;
                }
                else
                {
                    Tag3.Text = textValue;
                }
            }
        }
    }
}
