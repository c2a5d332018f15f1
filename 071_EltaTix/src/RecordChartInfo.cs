namespace EltaTix
{
    /// <summary>
    /// The chart menu bar's record of the chart it last showed (the bar keeps a field of it and reads nothing
    /// from it).
    /// </summary>
    class RecordChartInfo
    {
    }
}
