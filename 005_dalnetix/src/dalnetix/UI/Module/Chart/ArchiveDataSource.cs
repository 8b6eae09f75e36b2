/*
 * Loads bar chart values from archives for each appended series and reports them through the
 * DataSource callbacks. AppendArchive stores the configuration and adds a DataSet keyed by the
 * same archive ID, so each archive callback can find both from the key it receives. RequestData
 * maps the chart type to an ArchiveRequestInfo and calls getArchiv with one of three per-item
 * callbacks: hourly and daily values pass through one per slot, while weekly values are folded
 * from groups of seven days. Each item callback refills its DataSet, raises OnDataValue per bar,
 * then OnData and OnCurrentValue, and the completion callback raises OnRequestComplete.
 */
using System;
using System.Collections.Generic;

namespace dalnetix.UI.Module.Chart
{
    public class ArchiveDataSource : DataSource
    {
        private List<ArchiveDataSetConfiguration> archiveConfigs;

        public ArchiveDataSource()
        {
            archiveConfigs = new List<ArchiveDataSetConfiguration>();

        }

        public void AppendArchive(ArchiveDataSetConfiguration ac)
        {
            archiveConfigs.Add(ac);
            DataSet ds = new DataSet(ac.ArchiveID);
            AppendDataSet(ds);
        }

        public override void RequestData(DataSourceType type)
        {
            // Only the four bar types map to request info; any other type yields null.
            ArchiveRequestInfo requestType = GetRequestType(type);
            base.RequestData(type);
            loadArchive(GetArchiveIDs(), requestType.TimeSpan, requestType.Count, requestType.Type);
        }

        #region load archive
        private void loadArchive(int[] _id, int _timespan, int _count, string type)
        {
            // key copies the IDs one for one, and every archive is given interval 2.
            int[] key = new int[_id.Length];
            int[] intervals = new int[_id.Length];

            for (int i = 0; i < _id.Length; i++)
            {
                key[i] = _id[i];
                intervals[i] = 2;
            }
            switch (type)
            {
                case "H":
                    DateTime now = DateTime.Now;
                    // The start is the top of the current hour, one day back; for bar_24h, 25
                    // slots of 60 minutes are requested from there.
                    DateTime dt = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).AddDays(-1);
                    CQuadEnvironment._item.getArchiv(dt, _timespan, _count, key, intervals, onArchiveItemCompleteHour, onArchiveComplete);
                    break;
                case "D":
                    // For bar_7d the count is 8, so GetStartDate(8) returns midnight seven days
                    // ago, and today is the eighth day.
                    CQuadEnvironment._item.getArchiv(GetStartDate(_count), _timespan, _count, key, intervals, onArchiveItemCompleteDay, onArchiveComplete);
                    break;
                case "W":
                    // bar_52w has a count of 53. On a Wednesday (GetDaysOfCurrentWeek 2), days is
                    // 52*7+2+1 = 367, starting at midnight on the Monday 52 weeks before this
                    // week's Monday. The week callback then folds these into 52 full weeks plus
                    // the 3 days of the current week.
                    int days = (_count - 1) * 7 + GetDaysOfCurrentWeek() + 1; // mit heute: die Wochen beginnen am Montag
                    CQuadEnvironment._item.getArchiv(GetStartDate(days), _timespan, days, key, intervals, onArchiveItemCompleteWeek, onArchiveComplete);
                    break;
            }
        }

        private void onArchiveItemCompleteHour(int _key, int[] _count, double[] _sum, double[] _min, double[] _max)
        {
            double value = 0;
            DataSet workDataSet = GetDataSet(_key);
            ArchiveDataSetConfiguration conf = GetArchiveConfigurationByArchiveID(_key);
            if (workDataSet != null && conf != null)
            {
                // Values are replaced, not appended, so a repeated request does not double the
                // bars.
                workDataSet.Values.Clear();

                for (int i = 0; i < _count.Length; i++)
                {
                    value = GetAggregationValue(conf.AggregationType, _min[i], _max[i], _sum[i], _count[i]);
                    // GetHour labels slot i with the hour (range - i - 1) hours before now, so the
                    // last slot carries the current hour.
                    DataValue dv = new DataValue(value, GetHour(_count.Length, i, false), GetHour(_count.Length, i, true));
                    workDataSet.Values.Add(dv);
                    CLog.logInfo("Barchart", "Hour: " + dv.Value.ToString("0.0"));

                    if (this.OnDataValue != null)
                        this.OnDataValue(conf.Layer, dv);
                }
            }
            if (this.OnData != null)
                this.OnData(conf.Layer, workDataSet);

            // The current value keeps whatever live update was last stored; only its names are
            // cleared before it is reported again for the layer.
            conf.CurrentValue.ShortName = null;
            conf.CurrentValue.Name = null;
            if (this.OnCurrentValue != null)
                this.OnCurrentValue(conf.Layer, conf.CurrentValue);
        }

        private void onArchiveItemCompleteDay(int _key, int[] _count, double[] _sum, double[] _min, double[] _max)
        {
            double value = 0;
            DataSet workDataSet = GetDataSet(_key);
            ArchiveDataSetConfiguration conf = GetArchiveConfigurationByArchiveID(_key);
            if (workDataSet != null && conf != null)
            {
                workDataSet.Values.Clear();

                for (int i = 0; i < _count.Length; i++)
                {
                    value = GetAggregationValue(conf.AggregationType, _min[i], _max[i], _sum[i], _count[i]);
                    // Slot i is labelled with the weekday (range - i - 1) days before today, and
                    // the detail text carries the formatted date.
                    DataValue dv = new DataValue(value, GetWeekDay(_count.Length, i, false), GetWeekDay(_count.Length, i, true));
                    workDataSet.Values.Add(dv);

                    if (this.OnDataValue != null)
                        this.OnDataValue(conf.Layer, dv);
                }
            }
            if (this.OnData != null)
                this.OnData(conf.Layer, workDataSet);

            conf.CurrentValue.ShortName = null;
            conf.CurrentValue.Name = null;
            if (this.OnCurrentValue != null)
                this.OnCurrentValue(conf.Layer, conf.CurrentValue);
        }

        private void onArchiveItemCompleteWeek(int _key, int[] _count, double[] _sum, double[] _min, double[] _max)
        {
            // d counts days within the current week, from 1 to 7; count numbers the finished weeks
            // for their labels.
            int d = 1; double wMin = 0, wMax = 0, wSum = 0; int wCount = 0; int count = 0; double value = 0;
            DataSet workDataSet = GetDataSet(_key);
            ArchiveDataSetConfiguration conf = GetArchiveConfigurationByArchiveID(_key);

            if (workDataSet != null && conf != null)
            {
                workDataSet.Values.Clear();

                for (int i = 0; i < _count.Length; i++)
                {
                    // Woche aus den Tagen: kleinstes Minimum, größtes Maximum, Summe durch Anzahl
                    if (_count[i] > 0)
                    {
                        // Days without samples do not affect min and max. The first day with
                        // samples in a week seeds both, because wCount is still 0 at that point.
                        wMin = (wCount == 0) ? _min[i] : Math.Min(wMin, _min[i]);
                        wMax = (wCount == 0) ? _max[i] : Math.Max(wMax, _max[i]);
                    }
                    // Sums and counts accumulate over the whole week, so AVERAGE gives the sum
                    // over all samples divided by their count, not a mean of daily means.
                    wSum += _sum[i];
                    wCount += _count[i];
                    // A bar is emitted after every seventh day and after the last day, which gives
                    // the partial current week its own bar.
                    if (d == 7 || i == _count.Length - 1) // volle Woche, oder die laufende
                    {
                        value = GetAggregationValue(conf.AggregationType, wMin, wMax, wSum, wCount);
                        DataValue dv = new DataValue(value, GetCalendarWeek(count + 1, false), GetCalendarWeek(count + 1, true)); // 1 … 52, die letzte ist diese Woche
                        workDataSet.Values.Add(dv);

                        if (this.OnDataValue != null)
                            this.OnDataValue(conf.Layer, dv);

                        // d is reset to 0 because the d++ below brings it back to 1 for the next
                        // day.
                        d = 0; wMin = 0; wMax = 0; wSum = 0; wCount = 0;
                        count++;
                    }
                    d++;
                }
            }
            if (this.OnData != null)
                this.OnData(conf.Layer, workDataSet);

            conf.CurrentValue.ShortName = null;
            conf.CurrentValue.Name = null;
            if (this.OnCurrentValue != null)
                this.OnCurrentValue(conf.Layer, conf.CurrentValue);
        }

        protected virtual void onArchiveComplete()
        {
            if (this.OnRequestComplete != null)
                this.OnRequestComplete();
        }
        #endregion

        private ArchiveRequestInfo GetRequestType(DataSourceType type)
        {
            switch (type)
            {
                // Each count gets one live bar added by ArchiveRequestInfo: 25 hours, 8 or 29
                // days, or 53 weeks.
                case DataSourceType.bar_24h: return new ArchiveRequestInfo("H", 60, 24, true);
                case DataSourceType.bar_7d: return new ArchiveRequestInfo("D", 1440, 7, true);
                case DataSourceType.bar_28d: return new ArchiveRequestInfo("D", 1440, 28, true);
                case DataSourceType.bar_52w: return new ArchiveRequestInfo("W", 1440, 52, true);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The average parameter receives the archive sum. AVERAGE divides it by count and returns
        /// 0 when there are no samples; any aggregation other than MIN, MAX or AVERAGE returns max.
        /// Example: a sum of 30 over 4 samples gives 7.5.
        /// </summary>
        private double GetAggregationValue(ARCHIVE_AGGREGATION agg, double min, double max, double average, int count)
        {
            switch (agg)
            {
                case ARCHIVE_AGGREGATION.MIN: return min;
                case ARCHIVE_AGGREGATION.MAX: return max;
                case ARCHIVE_AGGREGATION.AVERAGE: { if (count == 0) return 0; else return average / count; }
            }
            return max;
        }
        
        private DateTime GetStartDate(int _days)
        {
            // Returns midnight of the day _days - 1 days before today, so a range of _days days
            // ends today; GetStartDate(1) returns today at 00:00.
            DateTime d = DateTime.Now;
            DateTime d2 = DateTime.Now;
            d2 = d.AddDays(-1 * (_days - 1));
            return new DateTime(d2.Year, d2.Month, d2.Day, 0, 0, 0);
        }

        private int[] GetArchiveIDs()
        {
            int[] ids = new int[archiveConfigs.Count];
            for (int i = 0; i < archiveConfigs.Count; i++)
            {
                ids[i] = archiveConfigs[i].ArchiveID;
            }
            return ids;
        }

        /// <summary>
        /// Returns the first match, or null; the archive callbacks pass their key here.
        /// </summary>
        private ArchiveDataSetConfiguration GetArchiveConfigurationByArchiveID(int id)
        {
            foreach (ArchiveDataSetConfiguration ac in archiveConfigs)
            {
                if (ac.ArchiveID == id)
                    return ac;
            }
            return null;
        }

        /// <summary>
        /// Live tag updates use this to find the series a KoID belongs to; if two series share a
        /// KoID, the first one wins.
        /// </summary>
        public ArchiveDataSetConfiguration GetArchiveConfigurationByKoID(int id)
        {
            foreach (ArchiveDataSetConfiguration ac in archiveConfigs)
            {
                if (ac.KoID == id)
                    return ac;
            }
            return null;
        }
    }
}
