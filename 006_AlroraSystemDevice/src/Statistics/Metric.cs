using System;

namespace Alrora.SystemDevice.Statistics
{
    /// <summary>
    /// A chart the statistics view can show: its titles, and how it draws itself for a date range.
    /// </summary>
    public abstract class Metric
    {
        public string Name { get; protected set; }

        public string VerticalAxisTitle { get; protected set; }

        public string HorizontalAxisTitle { get; protected set; }

        public abstract void CreateGraph(DateTime startDate, DateTime endDate);

        public override string ToString()
        {
            return Name;
        }
    }
}
