/*
 * Creates a flow document view that also holds an image wrapped in a WPF Figure, sized and
 * anchored from XML. The base view builds the document, paragraph and placement and adds itself to
 * the parent. This constructor then builds the image, block container and figure from the parsed
 * figure and image data and applies its own defaults. The figure and image are exposed through
 * properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml;
using dalnetix.UI.Util;

namespace dalnetix.UI.Panel {
    public sealed class CFlowDocumentImageView : CFlowDocumentView {
        #region Members

        private Data data;

        private Figure figure;
        private System.Windows.Controls.Image image;
        private BlockUIContainer block;

        #endregion

        #region Construct

        public CFlowDocumentImageView() {
            
        }

        public CFlowDocumentImageView(
            Data data,
            System.Windows.Controls.Panel parent
        ) : base(data, parent) {
            this.data = data;

            image = new System.Windows.Controls.Image();

            #region Set data

            // Both figure and image elements must have been parsed, since ImageData here and
            // FigureData below are dereferenced without a null check.
            image.MaxWidth = data.ImageData.Coordinate.Width;
            image.MaxHeight = data.ImageData.Coordinate.Height;

            block = new BlockUIContainer(image);
            figure = new Figure(block);

            figure.Width = data.FigureData.Width;
            figure.Height = data.FigureData.Height;
            figure.HorizontalAnchor = data.FigureData.HorizontalAnchor;
            figure.VerticalAnchor = data.FigureData.VerticalAnchor;
            figure.Padding = data.FigureData.Padding;

            InitializeSettings();

            // The base constructor has already added this view to the parent, so the check keeps
            // it from being added a second time.
            if (!parent.Children.Contains(this)) {
                parent.Children.Add(this);
            }
            #endregion
        }

        #endregion

        #region Public Properties

        public Figure Figure {
            get { return figure; }
        }

        public System.Windows.Controls.Image Image {
            get { return image; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Separate from the base class's private InitializeSettings of the same name, which
        /// already ran inside the base constructor. Uniform stretch in both directions scales the
        /// image up or down with its aspect ratio kept, bounded by the MaxWidth and MaxHeight set
        /// above.
        /// </summary>
        private void InitializeSettings() {
            #region Set default values

            image.Stretch = Stretch.Uniform;
            image.StretchDirection = StretchDirection.Both;

            block.Margin = new Thickness(0.0);
            block.Padding = new Thickness(0.0);

            figure.Margin = new Thickness(0.0);

            #endregion
        }

        #endregion

        #region Data

        public sealed class Data : CFlowDocumentView.Data {
            #region Construct

            public Data(
                XmlReader xml
            ) : base(xml) {
                LoadData(xml);
            }

            #endregion

            #region Public Properties

            public FigureData FigureData { get; private set; }
            public CoordinateData ImageData { get; private set; }

            #endregion

            #region Protected Methods

            /// <summary>
            /// Runs already during the base constructor's LoadData, since virtual calls dispatch to
            /// this override there. It receives one child element's subtree at a time and keeps the
            /// last figure and image it meets.
            /// </summary>
            protected override void LoadDataAdditions(XmlReader xml) {
                while (xml.Read()) {
                    switch (xml.NodeType) {
                        case XmlNodeType.Element:
                            switch (xml.Name) {
                                case "figure":
                                    FigureData = new FigureData(xml);
                                    break;
                                case "image":
                                    ImageData = new CoordinateData(xml);
                                    break;
                            }
                            break;
                    }
                }
            }

            #endregion
        }

        #endregion
    }
}
