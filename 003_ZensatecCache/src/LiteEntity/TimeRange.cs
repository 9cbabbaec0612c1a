/*
 * Holds a start and end value. Neither constructor checks their order, so End may come before
 * Start.
 */
namespace Zensatec.Cache.LiteEntity
{
    public class TimeRange
    {
        public TimeRange()
        {
        }

        public TimeRange(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Start { get; set; }

        public double End { get; set; }
    }
}
