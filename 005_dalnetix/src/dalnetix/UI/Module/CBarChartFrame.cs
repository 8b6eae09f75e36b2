/*
 * Extends the bar chart frame with up to two series, each tied to an archive ID and a KoID read
 * from the layout XML, and builds either a simulated or an archive data source for them.
 * loadMoreXmlData parses the attributes and calls CreateDataSource, and Start builds a source only
 * if none exists yet. OnLoad subscribes to live changes of both KoIDs and Stop releases them.
 * onKOChanged pushes each new value to the source's OnCurrentValue callback under the series'
 * layer. The simulation flag set in CreateDataSource decides which concrete source type later
 * casts assume.
 */
using System.Xml;
using System.Windows;
using dalnetix.UI.Module.Chart;
using System;

namespace dalnetix.UI.Module
{
    public class CBarChartFrame : BarChartFrame
    {
        public int ArchiveID_1 { get; set; }
        public int ArchiveID_2 { get; set; }
        public int KoID_1 { get; set; }
        public int KoID_2 { get; set; }
        public ARCHIVE_AGGREGATION Aggregation_Series1 { get; set; }
        public ARCHIVE_AGGREGATION Aggregation_Series2 { get; set; }

        /// <summary>
        /// When set, it handles the back click, receiving 0, and the base handling is skipped.
        /// </summary>
        [Obsolete("Use \"OnClose\".")]
        public Action<int> onCloseView;
        /// <summary>
        /// True when CreateDataSource built a SimulationDataSource; onKOChanged relies on it to
        /// cast DataSource to the matching type.
        /// </summary>
        private bool simulation;

        public CBarChartFrame(XmlReader _xml, LAYOUT_TYPE _type, bool _singleMode)
            : base(_xml, _type, _singleMode)
        { }

        public CBarChartFrame(XmlReader _xml, LAYOUT_TYPE _type, bool _singleMode, SimulationData _simulationData)
            : base(_xml, _type, _singleMode, _simulationData)
        { }

        public override void Start()
        {
            // loadMoreXmlData also builds the source, so a frame that already has one keeps it
            // here.
            if (DataSource == null)
            {
                CreateDataSource();
            }
            base.Start();
        }

        public override void Stop()
        {
            // Both IDs are released regardless of value, including those OnLoad skipped because
            // they were 0 or less.
            CQuadEnvironment._item.releaseTag(KoID_1, onKOChanged);
            CQuadEnvironment._item.releaseTag(KoID_2, onKOChanged);
            base.Stop();
        }
        
        protected override void OnLoad(object sender, RoutedEventArgs args)
        {
            base.OnLoad(sender, args);
            // IDs of 0 or less get no subscription; a missing attribute counts as 0, because
            // TryParse leaves 0 on failure.
            if (KoID_1 > 0) CQuadEnvironment._item.registerTag(KoID_1, onKOChanged);
            if (KoID_2 > 0) CQuadEnvironment._item.registerTag(KoID_2, onKOChanged);
        }
        
        protected override void onClickBack()
        {
            if (onCloseView != null) onCloseView(0);
            else base.onClickBack();
        }
        
        protected override void loadMoreXmlData(XmlReader _xml)
        {
            int koID_1, koID_2;
            int.TryParse(_xml.GetAttribute("co1"), out koID_1);
            int.TryParse(_xml.GetAttribute("co2"), out koID_2);
            KoID_1 = koID_1;
            KoID_2 = koID_2;
            int archive;
            // A missing or unparsable archive ID becomes -1, not 0, and CreateDataSource treats -1
            // and 0 differently for the second series.
            ArchiveID_1 = (int.TryParse(_xml.GetAttribute("archive1"), out archive) ? archive : -1);
            ArchiveID_2 = (int.TryParse(_xml.GetAttribute("archive2"), out archive) ? archive : -1);
            Aggregation_Series1 = ParseAggregation(_xml.GetAttribute("aggregation_series1"));
            Aggregation_Series2 = ParseAggregation(_xml.GetAttribute("aggregation_series2"));
            CreateDataSource();
        }

        private void CreateDataSource()
        {
            DataSource ds = null;
            // Any first archive ID of 0 or less switches to simulation, so the branch below always
            // appends series 1, as either a real or a simulated archive.
            simulation = ArchiveID_1 <= 0;
            if (simulation)
            {
                ds = new SimulationDataSource();
            }
            else
            {
                ds = new ArchiveDataSource();
            }
            if (ArchiveID_1 > 0 || simulation)
            {
                ArchiveDataSetConfiguration conf1 = new ArchiveDataSetConfiguration(ArchiveID_1, KoID_1);
                conf1.Layer = 1;
                conf1.AggregationType = Aggregation_Series1;

                if (simulation)
                {
                    ((SimulationDataSource)ds).AppendArchive(conf1);
                    ((SimulationDataSource)ds).SimulationData = SimulationData;
                }
                else
                {
                    ((ArchiveDataSource)ds).AppendArchive(conf1);
                }
            }
            // Series 2 is added for a positive ID in either mode, and in simulation also for 0,
            // but never for -1. Example: archive1=-1 and archive2=0 give a simulation with two
            // layers, while archive1=5 and archive2=0 give a single archive layer.
            if (ArchiveID_2 > 0 || (simulation && ArchiveID_2 >= 0))
            {
                ArchiveDataSetConfiguration conf2 = new ArchiveDataSetConfiguration(ArchiveID_2, KoID_2);
                conf2.Layer = 2;
                conf2.AggregationType = Aggregation_Series2;

                if (simulation)
                {
                    ((SimulationDataSource)ds).AppendArchive(conf2);
                    ((SimulationDataSource)ds).SimulationData = SimulationData;
                }
                else
                {
                    ((ArchiveDataSource)ds).AppendArchive(conf2);
                }
            }
            DataSource = ds;
        }

        private void onKOChanged(int _tagId, double _numValue, string _textValue)
        {
            ArchiveDataSetConfiguration conf;
            // Names are nulled to match the archive callbacks, which also null them before
            // reporting a current value.
            DataValue val = new DataValue(_numValue);
            val.ShortName = null;
            val.Name = null;
            if (simulation)
            {
                SimulationDataSource ds = (SimulationDataSource)DataSource;
                conf = ds.GetArchiveConfigurationByKoID(_tagId);
            }
            else
            {
                ArchiveDataSource ds = (ArchiveDataSource)DataSource;
                conf = ds.GetArchiveConfigurationByKoID(_tagId);
            }
            // Values for KoIDs that match no configured series are dropped.
            if (conf != null)
            {
                conf.CurrentValue = val;
                if (DataSource.OnCurrentValue != null)
                    DataSource.OnCurrentValue(conf.Layer, val);
            }
        }
    }
}
