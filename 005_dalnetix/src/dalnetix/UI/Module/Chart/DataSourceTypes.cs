/*
 * Defines the time ranges of chart bars and the archive aggregation kinds. Also declares the
 * callbacks that deliver datasets, single values and current values per layer, plus a callback for
 * request completion.
 */
namespace dalnetix.UI.Module.Chart
{
    public enum DataSourceType
    {
        bar_24h,
        bar_7d,
        bar_28d,
        bar_52w
    }

    public enum ARCHIVE_AGGREGATION
    {
        MIN,
        MAX,
        AVERAGE
    }

    public delegate void DelegateOnData(int layer, DataSet dataset);
    public delegate void DelegateOnDataValue(int layer, DataValue value);
    public delegate void DelegateOnCurrentValue(int layer, DataValue value);
    public delegate void DelegateOnRequestComplete();
}
