/*
 * Describes one chart series: the fixed archive ID and KoID it was created with, plus a settable
 * layer, aggregation type and latest live value. ArchiveDataSource looks configurations up by
 * either ID and passes Layer to every data callback, so listeners can tell the series apart.
 */
namespace dalnetix.UI.Module.Chart
{
    public sealed class ArchiveDataSetConfiguration
    {
        private int archiveID;
        private int koID;
        private ARCHIVE_AGGREGATION aggregationType;

        public ArchiveDataSetConfiguration(int aid, int kid)
        {
            this.archiveID = aid;
            this.koID = kid;
            // Reads made before the first live update get 0.0 instead of null.
            CurrentValue = new DataValue(0.0);
        }

        public int ArchiveID
        {
            get
            {
                return archiveID;
            }
        }

        public int KoID
        {
            get
            {
                return koID;
            }
        }

        public int Layer
        {
            get;
            set;
        }

        public ARCHIVE_AGGREGATION AggregationType
        {
            get
            {
                return aggregationType;
            }
            set
            {
                this.aggregationType = value;
            }
        }

        public DataValue CurrentValue
        {
            get;
            set;
        }
    }
}
