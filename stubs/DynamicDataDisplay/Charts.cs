// Stand-in for DynamicDataDisplay (D3): axes, ticks, label providers, line graph and vertical line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public enum DifferenceIn
    {
        Year,
        Month,
        Day,
        Hour,
        Minute,
        Second,
        Millisecond
    }

    /// <summary>Chooses the tick unit for a time span.</summary>
    public class DefaultDateTimeTicksStrategy
    {
        public virtual DifferenceIn GetDifference(TimeSpan span)
        {
            if (span.TotalDays > 365) return DifferenceIn.Year;
            if (span.TotalDays > 30) return DifferenceIn.Month;
            if (span.TotalDays > 1) return DifferenceIn.Day;
            if (span.TotalHours > 1) return DifferenceIn.Hour;
            if (span.TotalMinutes > 1) return DifferenceIn.Minute;
            if (span.TotalSeconds > 1) return DifferenceIn.Second;
            return DifferenceIn.Millisecond;
        }
    }

    /// <summary>Makes date ticks over a range; derived providers may change them.</summary>
    public class DateTimeTicksProvider
    {
        public DefaultDateTimeTicksStrategy Strategy { get; set; } = new DefaultDateTimeTicksStrategy();

        public DateTime[] GetTicks(DateTime start, DateTime end, int count)
        {
            var difference = Strategy.GetDifference(end - start);
            count = Math.Max(count, 2);
            var step = TimeSpan.FromTicks((end - start).Ticks / (count - 1));
            var ticks = Enumerable.Range(0, count).Select(i => start + TimeSpan.FromTicks(step.Ticks * i)).ToArray();
            return ModifyTicks(ticks, difference);
        }

        protected virtual DateTime[] ModifyTicks(DateTime[] ticks, object info)
        {
            return ticks;
        }
    }

    public class LabelTickInfo<T>
    {
        public T Tick { get; set; }
        public object Info { get; set; }
        public int Index { get; set; }
    }

    public class AxisControl
    {
        public bool IsStaticAxis { get; set; }
    }

    public class GeneralAxis : FrameworkElement
    {
    }

    public class HorizontalAxis : GeneralAxis
    {
    }

    public class VerticalAxis : GeneralAxis
    {
        public Axes.GenericLabelProvider<double> LabelProvider { get; set; }
        public AxisControl AxisControl { get; } = new AxisControl();
    }

    /// <summary>Horizontal axis of dates; a date maps to its tick count in days.</summary>
    public class HorizontalDateTimeAxis : HorizontalAxis
    {
        public double ConvertToDouble(DateTime dateTime)
        {
            return dateTime.Ticks / (double)TimeSpan.TicksPerDay;
        }

        public DateTime ConvertFromDouble(double value)
        {
            var ticks = (long)(value * TimeSpan.TicksPerDay);
            if (ticks < DateTime.MinValue.Ticks) ticks = DateTime.MinValue.Ticks;
            if (ticks > DateTime.MaxValue.Ticks) ticks = DateTime.MaxValue.Ticks;
            return new DateTime(ticks);
        }
    }

    /// <summary>A vertical line at an X value of the plotter.</summary>
    public class VerticalLine : FrameworkElement
    {
        public double Value { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    /// <summary>A line graph over a point data source.</summary>
    public class LineGraph : FrameworkElement
    {
        public LineGraph(IPointDataSource dataSource)
        {
            DataSource = dataSource;
        }

        public IPointDataSource DataSource { get; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public string Description { get; set; }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    using System;

    public class GenericLabelProvider<T>
    {
        public Func<LabelTickInfo<T>, string> CustomFormatter { get; set; }

        public string GetString(LabelTickInfo<T> tickInfo)
        {
            return CustomFormatter != null ? CustomFormatter(tickInfo) : Convert.ToString(tickInfo.Tick);
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public interface IPointDataSource
    {
        IEnumerable<Point> GetPoints();
    }

    /// <summary>Points made from a sequence of items through X and Y mappings.</summary>
    public class EnumerableDataSource<T> : IPointDataSource
    {
        private readonly IEnumerable<T> _data;
        private Func<T, double> _xMapping;
        private Func<T, double> _yMapping;

        public EnumerableDataSource(IEnumerable<T> data)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public void SetXMapping(Func<T, double> mapping)
        {
            _xMapping = mapping;
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            _yMapping = mapping;
        }

        public IEnumerable<Point> GetPoints()
        {
            return _data.Select(item => new Point(_xMapping(item), _yMapping(item)));
        }
    }
}
