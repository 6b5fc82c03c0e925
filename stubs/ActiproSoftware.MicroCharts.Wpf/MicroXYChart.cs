// Stand-in for the micro charts library (ActiproSoftware.Windows.Controls.MicroCharts): MicroXYChart
// draws each MicroLineSeries as a polyline of the YPath values of its items, scaled to the chart.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/microcharts", "ActiproSoftware.Windows.Controls.MicroCharts")]

namespace ActiproSoftware.Windows.Controls.MicroCharts
{
    public class MicroLineSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(MicroLineSeries),
            new PropertyMetadata(null, (o, e) => ((MicroLineSeries)o).OnItemsSourceChanged(e.OldValue as INotifyCollectionChanged, e.NewValue as INotifyCollectionChanged)));

        internal MicroXYChart Chart { get; set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>Path of the item property giving the Y value.</summary>
        public string YPath { get; set; }

        internal List<double> GetValues()
        {
            var values = new List<double>();
            if (ItemsSource == null) return values;
            foreach (var item in ItemsSource)
            {
                var property = string.IsNullOrEmpty(YPath) ? null : item.GetType().GetProperty(YPath);
                var value = property == null ? item : property.GetValue(item, null);
                double d;
                values.Add(value != null && double.TryParse(value.ToString(), out d) ? d : 0);
            }
            return values;
        }

        private void OnItemsSourceChanged(INotifyCollectionChanged oldValue, INotifyCollectionChanged newValue)
        {
            if (oldValue != null) oldValue.CollectionChanged -= OnCollectionChanged;
            if (newValue != null) newValue.CollectionChanged += OnCollectionChanged;
            OnCollectionChanged(this, null);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Chart != null) Chart.InvalidateVisual();
        }
    }

    [ContentProperty("Series")]
    public class MicroXYChart : FrameworkElement
    {
        private readonly ObservableCollection<MicroLineSeries> series = new ObservableCollection<MicroLineSeries>();

        public MicroXYChart()
        {
            series.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (MicroLineSeries item in e.NewItems)
                    {
                        item.Chart = this;
                        AddLogicalChild(item);
                        // the series binds to the chart's data context
                        item.SetBinding(DataContextProperty, new Binding("DataContext") { Source = this });
                    }
                InvalidateVisual();
            };
        }

        public Collection<MicroLineSeries> Series
        {
            get { return series; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return series.GetEnumerator(); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            var pen = new Pen(Brushes.SteelBlue, 1);
            foreach (var item in series)
            {
                var values = item.GetValues();
                if (values.Count < 2) continue;
                double max = values.Max(), min = values.Min();
                double range = max - min == 0 ? 1 : max - min;
                var points = values.Select((v, i) => new Point(ActualWidth * i / (values.Count - 1), ActualHeight - ActualHeight * (v - min) / range)).ToList();
                for (int i = 1; i < points.Count; i++)
                    drawingContext.DrawLine(pen, points[i - 1], points[i]);
            }
        }
    }
}
